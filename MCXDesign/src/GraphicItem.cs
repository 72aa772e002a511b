/*
 * Holds one node of a tree of drawable design items, stores it as XML, draws it and its children
 * with GDI+, and draws the wires between their hotspots. Link resolves each item's ItemType to a
 * type definition held by the project (LinkedComponent), loads any background image into
 * CurrentImage, and splits "component.hotspot" references in hotspot instances. DrawItem relies on
 * all three, so Link must run first. GetPropertyList, GetPropertyValue and SetPropertyValue expose
 * fields by name, and names they do not know fall through to the hotspots of the linked type, kept
 * per item as HotspotInstance values. DrawItem picks a branch by ItemType and recurses through
 * DrawItemList, and several branches write back width and height as they draw.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace MCXDesign
{
    /// <summary>
    /// Public fields are written by XmlSerializer. Members marked XmlIgnore are runtime state that
    /// Link, AddItem or the editor must rebuild after loading.
    /// </summary>
    public class GraphicItem
    {
        public string Name;
        public string Description;
        public int width;
        public int height;
        /// <summary>
        /// x and y are relative to the containing item: DrawItem translates to the container's
        /// origin before drawing its children, so a child at x=10 inside a container at x=100 is
        /// painted at 110.
        /// </summary>
        public int x;
        public int y;
        /// <summary>
        /// Also exposed to the property editor as "Fixed", through both GetPropertyValue and
        /// SetPropertyValue.
        /// </summary>
        public int Rotation;
        public string PositionRelativeTo;
        /// <summary>
        /// Kept as a plain int for XML and compared against casts of eResizeMode in Link and
        /// DrawItem; DrawItemList treats every value of 2 and above as a mode that scales hotspot
        /// positions.
        /// </summary>
        public int ResizeMode;
        // ResizeMode 0: no resize (the others are 1 crop, 2 stretch, 3 keep ratio).
        public const int RESIZE_MODE_NONE = 0;
        /// <summary>
        /// Zero means no border in the rectangle, library and untyped-container branches of
        /// DrawItem.
        /// </summary>
        public int LineThickness;
        public string BackgroundImage;
        public string Text;
        public string FontName;
        public float FontSize;
        public bool FontBold;
        /// <summary>
        /// The low two bits give the horizontal alignment (0 near, 1 center, 2 far) and the bits
        /// above them the vertical one. The option list in GetPropertyList puts "----" at indices 3
        /// and 7 so that index 6, Mid-Right, gives 6 &amp; 3 = 2 (far) and 6 &gt;&gt; 2 = 1
        /// (center).
        /// </summary>
        public int TextAlignment;
        public String Group;
        /// <summary>
        /// Holds the "Decimals" count for Variable items; GetPropertyValue puts 0 into it when it
        /// is null.
        /// </summary>
        public object Tag;

        /// <summary>
        /// Written as an XML attribute that mirrors Name; the empty setter lets the serializer read
        /// it back without changing anything.
        /// </summary>
        [XmlAttribute]
        public string DebugStr { get { return this.Name; } set { } }

        [XmlIgnore]
        public Font Font
        {
            get
            {
                // With no FontName the shared static DefaultFont is returned, otherwise the cached
                // Font owned by this item, so callers should not dispose what this getter returns.
                if (FontName == null || FontName == "")
                {
                    return DefaultFont;
                }
                else
                {
                    // The Font is built again only when FontName, FontSize or FontBold changed
                    // since the last read; the one it replaces is released.
                    string key = FontName + "|" + FontSize + "|" + FontBold;
                    // Example: FontName Arial, FontSize 10 and FontBold true give the key
                    // "Arial|10|True"; changing any of the three makes a new key and so a new
                    // Font.
                    if (cachedFont == null || cachedFontKey != key)
                    {
                        if (cachedFont != null) cachedFont.Dispose();
                        cachedFont = new Font(FontName, FontSize, FontBold ? FontStyle.Bold : FontStyle.Regular);
                        cachedFontKey = key;
                    }
                    return cachedFont;
                }
            }
        }
        /// <summary>
        /// Private, so XmlSerializer does not write it; it is rebuilt on the first read of Font
        /// after loading.
        /// </summary>
        private Font cachedFont;
        private string cachedFontKey;

        /// <summary>
        /// Selects the drawing branch in DrawItem and the type definition Link looks up. Null or
        /// empty marks a root or a plain container, which Link links to itself.
        /// </summary>
        public string ItemType = ""; // comp, form, text, image, hotspot, etc.
        /// <summary>
        /// Colors are stored as ARGB ints so they serialize as numbers. A fill of 0 (fully
        /// transparent) skips the fill in several DrawItem branches, and the default here,
        /// Color.White.ToArgb(), equals -1, which the Frame branch reads as "use PowderBlue".
        /// </summary>
        public int fill_color = Color.White.ToArgb();
        public int border_color = Color.Black.ToArgb();

        /// <summary>
        /// Values and wire sources for this item's hotspots, keyed by hotspot name. It stays null
        /// until SetPropertyValue first stores a value.
        /// </summary>
        public List<HotspotInstance> HotspotsInstance;
        /// <summary>
        /// Child items. Links go through this list and DrawItemList draws it in order, so later
        /// children are painted over earlier ones.
        /// </summary>
        public List<GraphicItem> SubGraphic = new List<GraphicItem>();


        /// <summary>
        /// Fill color for a background image that was not found and for a reference whose type
        /// definition could not be resolved.
        /// </summary>
        public static Color InvalidItemColor = Color.LightSteelBlue;

        /// <summary>
        /// Static and shared by every item, which is why the Font getter returns it without
        /// creating a copy.
        /// </summary>
        public static Font DefaultFont = new Font("Verdana", 8.25f, FontStyle.Regular);

        /// <summary>
        /// Built by Link from BackgroundImage and reset to null when SetPropertyValue changes
        /// BackgroundImage, so the image is read again on the next Link.
        /// </summary>
        [XmlIgnore]
        public Image CurrentImage;

        /// <summary>
        /// The type definition this item is an instance of, set by Link. A root item points to
        /// itself, so FindHotspotByName then searches its own children.
        /// </summary>
        [XmlIgnore]
        public GraphicItem LinkedComponent;

        [XmlIgnore]
        public Image ComponentImage;

        /// <summary>
        /// Set by AddItem and not restored from XML; the hotspot label test in DrawItem treats a
        /// null Parent as having no container.
        /// </summary>
        [XmlIgnore]
        public GraphicItem Parent;

        /// <summary>
        /// The parameterless constructor is the one XmlSerializer uses; FontSize starts at 8.
        /// </summary>
        public GraphicItem()
        {
            FontSize = 8.0f;
        }

        /// <summary>
        /// Shallow copy of the listed fields. SubGraphic starts as a new empty list,
        /// HotspotsInstance, Tag and Parent are not copied, and CurrentImage and LinkedComponent
        /// are shared with the source item.
        /// </summary>
        public GraphicItem(GraphicItem g)
        {
            this.BackgroundImage = g.BackgroundImage;
            this.border_color = g.border_color;
            this.CurrentImage = g.CurrentImage;
            this.Description = g.Description;
            this.fill_color = g.fill_color;
            this.FontBold = g.FontBold;
            this.FontName = g.FontName;
            this.FontSize = g.FontSize;
            this.height = g.height;
            this.ItemType = g.ItemType;
            this.LineThickness = g.LineThickness;
            this.LinkedComponent = g.LinkedComponent;
            this.Name = g.Name;
            this.PositionRelativeTo = g.PositionRelativeTo;
            this.ResizeMode = g.ResizeMode;
            this.Rotation = g.Rotation;
            this.Text = g.Text;
            this.TextAlignment = g.TextAlignment;
            this.width = g.width;
            this.x = g.x;
            this.y = g.y;
            this.Group = g.Group;
        }

        /// <summary>
        /// Deep copy by a round trip through XML. Members marked XmlIgnore (images,
        /// LinkedComponent, Parent) are not carried over, so the copy needs Link before it can be
        /// drawn. Returns null when loading fails.
        /// </summary>
        public GraphicItem Clone()
        {
            GraphicItem containerg = new GraphicItem();
            GraphicItem emptyg = new GraphicItem();
            // The item is wrapped as the only child of a throwaway container, so after loading the
            // copy is read back from SubGraphic[0]. Adding it this way does not set Parent.
            containerg.SubGraphic.Add(this);
            string xml = Utils.SaveXMLParamsToString(containerg);
            GraphicItem newg = (GraphicItem)Utils.LoadXMLParamsFromString(xml, emptyg);
            // The load call is treated as failed when it hands back the same object passed in as
            // its default.
            if (newg == emptyg) return null; // error
            return newg.SubGraphic[0];
        }

        [XmlIgnore]
        public string FriendlyDescription
        {
            get
            {
                // Falls back to Name with underscores turned into spaces, e.g. "MAIN_PUMP" becomes
                // "MAIN PUMP"; with no Name either, "NO_NAME" is shown as "NO NAME".
                if (Description == null || Description == "")
                {
                    string s = Name;
                    if (s == null || s == string.Empty) s = "NO_NAME";
                    s = s.Replace("_", " ");
                    return s;
                }
                else
                {
                    return Description;
                }
            }
        }

        /// <summary>
        /// Measures on a Graphics from a throwaway 10x10 bitmap, since only the font metrics are
        /// needed. The float width is cut to an int and 1 is added, e.g. 42.7 becomes 43.
        /// </summary>
        public int GetTextWidth(string cText)
        {
            using Bitmap bmp = new Bitmap(10, 10);
            using Graphics g = Graphics.FromImage(bmp);
            return (int)g.MeasureString(cText, this.Font).Width + 1;
        }

        /// <summary>
        /// Same measurement with a caller-supplied font, padded by 3 pixels instead of 1.
        /// </summary>
        public int GetTextWidthForFont(string cText, Font font)
        {
            using Bitmap bmp = new Bitmap(10, 10);
            using Graphics g = Graphics.FromImage(bmp);
            return (int)g.MeasureString(cText, font).Width + 3;
        }

        /// <summary>
        /// Height counterpart of GetTextWidth, using the item's Font with the same 1-pixel padding.
        /// </summary>
        public int GetTextHeight(string cText)
        {
            using Bitmap bmp = new Bitmap(10, 10);
            using Graphics g = Graphics.FromImage(bmp);
            return (int)g.MeasureString(cText, this.Font).Height + 1;
        }

        #region Graphic Properties
        /// <summary>
        /// Builds the rows for the property editor as Hotspot descriptors of name and kind. A kind
        /// with semicolons is an option list whose index is the stored int value. Type names are
        /// compared in upper case, so "Text" and "TEXT" match alike, and TEXT gets both the shared
        /// shape rows and its own text rows.
        /// </summary>
        public virtual List<Hotspot> GetPropertyList()
        {
            List<Hotspot> hslist = new List<Hotspot>();
            hslist.Add(new Hotspot("Name", "string"));
            hslist.Add(new Hotspot("Type", "Type"));
            hslist.Add(new Hotspot("Description", "string"));

            // A null ItemType gets only Name, Type and Description, plus any hotspots of a linked
            // type.
            if (this.ItemType != null)
            {
                if (this.ItemType.ToUpper() == "LINE" || this.ItemType.ToUpper() == "TEXT" || this.ItemType.ToUpper() == "IMAGE" || this.ItemType.ToUpper() == "CIRCLE" || this.ItemType.ToUpper() == "RECTANGLE")
                {
                    hslist.Add(new Hotspot("BorderColor", "color"));
                    hslist.Add(new Hotspot("FillColor", "color"));
                    hslist.Add(new Hotspot("ResizeMode", "No resize;Crop;Stretch;Keep ratio"));
                    hslist.Add(new Hotspot("LineThickness", "int"));
                    hslist.Add(new Hotspot("X", "int"));
                    hslist.Add(new Hotspot("Y", "int"));
                    hslist.Add(new Hotspot("Width", "int"));
                    hslist.Add(new Hotspot("Height", "int"));
                }

                if (this.ItemType.ToUpper() == "FRAME")
                {
                    hslist.Add(new Hotspot("TextColor", "color"));
                    hslist.Add(new Hotspot("FillColor", "color"));
                    hslist.Add(new Hotspot("X", "int"));
                    hslist.Add(new Hotspot("Y", "int"));
                    hslist.Add(new Hotspot("Width", "int"));
                    hslist.Add(new Hotspot("Height", "int"));
                    // Stored in Rotation, as GetPropertyValue and SetPropertyValue map it.
                    hslist.Add(new Hotspot("Fixed", "int"));
                }

                if (this.ItemType.ToUpper() == "TEXT")
                {
                    hslist.Add(new Hotspot("FontSize", "int"));
                    hslist.Add(new Hotspot("Text", "string"));
                    // The list index is stored as TextAlignment; the "----" entries keep indices 3
                    // and 7 unused so the bit split in DrawItem lines up.
                    hslist.Add(new Hotspot("TextAlignment", "Top-Left;Top-Center;Top-Right;----;Mid-Left;Mid-Center;Mid-Right;----;Bottom-Left;Bottom-Center;Bottom-Right"));
                }

                if (this.ItemType.ToUpper() == "IMAGE")
                {
                    hslist.Add(new Hotspot("BackgroundImage", "image"));
                }

                if (this.ItemType.ToUpper() == "VARIABLE")
                {
                    hslist.Add(new Hotspot("Decimals", "int"));
                    hslist.Add(new Hotspot("FontSize", "int"));
                    hslist.Add(new Hotspot("NumberOfCharacters", "int"));
                }

                if (this.ItemType.ToUpper() == "VARTEXT")
                {
                    hslist.Add(new Hotspot("FontSize", "int"));
                    hslist.Add(new Hotspot("NumberOfCharacters", "int"));
                }

                if (this.ItemType.ToUpper() == "FORMHORIZLINE")
                {
                    hslist.Add(new Hotspot("Width", "int"));
                }

                if (this.ItemType.ToUpper() == "FORMVERTLINE")
                {
                    hslist.Add(new Hotspot("Height", "int"));
                }

                if (this.ItemType.ToUpper() == "FORMTEMPLATE" || this.ItemType.ToUpper() == "SMALLFORMTEMPLATE")
                {
                    hslist.Add(new Hotspot("Fixed", "int")); // hide bottom line
                }
            }

            // External hotspots (inputs received from other components)
            if (LinkedComponent != null)
            {
                // sort inputs first
                foreach (GraphicItem g in this.LinkedComponent.SubGraphic)
                {
                    // Children of the type definition that are not Hotspot objects are left out of
                    // the list.
                    if (g is Hotspot)
                    {
                        Hotspot h = (Hotspot)g;
                        if (h.Input == true)
                        {
                            hslist.Add((Hotspot)g);
                        }
                    }
                }

                // then sort outputs
                foreach (GraphicItem g in this.LinkedComponent.SubGraphic)
                {
                    if (g is Hotspot)
                    {
                        Hotspot h = (Hotspot)g;
                        // A hotspot flagged as both input and output was already added in the
                        // first pass, so the Input == false test keeps it from appearing twice.
                        if (h.Output == true && h.Input == false)
                        {
                            hslist.Add((Hotspot)g);
                        }
                    }
                }

            }

            return hslist;
        }

        /// <summary>
        /// Maps a property name to its value, boxed. TextColor reads border_color, Fixed reads
        /// Rotation and NumberOfCharacters reads width. Any other name is looked up as a hotspot of
        /// the linked type: this item's stored instance value if there is one, else the hotspot's
        /// Default, else null.
        /// </summary>
        public virtual object GetPropertyValue(string PropName)
        {
            if (PropName == "Name") return Name;
            else if (PropName == "Type") return ItemType;
            else if (PropName == "Description") return Description;
            else if (PropName == "X") return x;
            else if (PropName == "Y") return y;
            else if (PropName == "Width") return width;
            else if (PropName == "Height") return height;
            else if (PropName == "TextAlignment") return TextAlignment;
            else if (PropName == "BorderColor") return border_color;
            else if (PropName == "TextColor") return border_color;
            else if (PropName == "FillColor") return fill_color;
            else if (PropName == "ResizeMode") return ResizeMode;
            else if (PropName == "LineThickness") return LineThickness;
            else if (PropName == "Fixed") return Rotation;
            else if (PropName == "Text") return Text;
            else if (PropName == "BackgroundImage") return BackgroundImage;
            else if (PropName == "Decimals")
            {
                // Reading "Decimals" also writes 0 into a null Tag, so this getter can change the
                // item.
                if (Tag == null) Tag = 0; // in case old file doesn't have 'tag'
                return Tag;
            }
            else if (PropName == "FontSize") return FontSize;
            else if (PropName == "NumberOfCharacters") return width;
            else
            {
                // Reached only when no built-in name matched, so a hotspot named like a built-in
                // property (say "Width") is never looked up here.
                Hotspot selectedHotspot = FindHotspotByName(PropName);
                if (selectedHotspot != null)
                {
                    if (HotspotsInstance != null)
                        foreach (HotspotInstance hsi in this.HotspotsInstance)
                        {
                            if (hsi.Name == PropName)
                            {
                                return hsi.Value;
                            }
                        }
                    return selectedHotspot.Default;
                }
            }

            return null;
        }

        /// <summary>
        /// Counterpart of GetPropertyValue. Built-in names unbox Value with a direct cast, so it
        /// must already be a boxed int or a string as needed; a long or a double for an int field
        /// throws InvalidCastException. FontSize is set through an int cast, so only whole sizes
        /// arrive this way.
        /// </summary>
        public virtual void SetPropertyValue(string PropName, object Value)
        {

            if (PropName == "Name") { Name = (string)Value; }
            else if (PropName == "Description") { Description = (string)Value; }
            else if (PropName == "X") { x = (int)Value; }
            else if (PropName == "Y") { y = (int)Value; }
            else if (PropName == "Width") { width = (int)Value; }
            else if (PropName == "Height") { height = (int)Value; }
            else if (PropName == "TextAlignment") { TextAlignment = (int)Value; }
            else if (PropName == "BorderColor") { border_color = (int)Value; }
            else if (PropName == "TextColor") { border_color = (int)Value; }
            else if (PropName == "FillColor") { fill_color = (int)Value; }
            else if (PropName == "ResizeMode") { ResizeMode = (int)Value; }
            else if (PropName == "LineThickness") { LineThickness = (int)Value; }
            else if (PropName == "Fixed") { Rotation = (int)Value; }
            else if (PropName == "Text") { Text = (string)Value; }
            else if (PropName == "BackgroundImage") { BackgroundImage = (string)Value; ResizeMode = (int)eResizeMode.Original; CurrentImage = null; }
            else if (PropName == "Decimals") { Tag = (int)Value; }
            else if (PropName == "FontSize") { FontSize = (int)Value; }
            else if (PropName == "NumberOfCharacters") { width = (int)Value; }
            else
            {
                // Anything not built in is stored as a hotspot instance, first as a hotspot of the
                // linked type.
                Hotspot hs = FindHotspotByName(PropName);
                // A Hotspot item with no matching hotspot in its type still stores the value,
                // using a new blank Hotspot as the descriptor for the data type checks below.
                if (hs == null && this is Hotspot) hs = new Hotspot();
                if (hs != null) // external link
                {
                    HotspotInstance th = null;

                    if (HotspotsInstance == null) HotspotsInstance = new List<HotspotInstance>();

                    // If several instances share the name, the last one in the list is the one
                    // updated.
                    foreach (HotspotInstance t in this.HotspotsInstance)
                    {
                        if (t.Name == PropName) th = t;
                    }

                    // A DBNull, as a data grid cell gives, counts as null: a null value removes
                    // any existing instance and stores nothing.
                    if (Value is System.DBNull) Value = null;
                    if (Value == null && th != null)
                    {
                        HotspotsInstance.Remove(th);
                    }

                    if (Value == null) return;

                    // The first value for a hotspot creates its instance and appends it to the
                    // list.
                    if (th == null)
                    {
                        th = new HotspotInstance();
                        th.Name = PropName;
                        HotspotsInstance.Add(th);
                    }

                    // The source fields are cleared on every set; only the string branch below
                    // fills them again, so a number replaces an earlier wire reference.
                    th.SourceComponent = "";
                    th.SourceHotspot = "";

                    // The "bool" and "int" checks ignore case, while "REAL" and the integer type
                    // names further down must match exactly in upper case.
                    if (hs.DataType != null && hs.DataType.ToLower() == "bool" && Value is bool)
                    {
                        th.Value = ((bool)Value == true) ? 1 : 0;
                    }
                    else if (hs.DataType != null && hs.DataType.ToLower() == "bool" && Value is int)
                    {
                        // Any non-zero int becomes 1, so -1 and 5 both store 1.
                        th.Value = ((int)Value == 0) ? 0 : 1; // can't receive value=-1 which is the boolean 'null'
                    }
                    else if (hs.DataType != null && hs.DataType.ToLower() == "int" && Value is int)
                    {
                        th.Value = (int)Value;
                    }
                    else if (hs.DataType != null && hs.DataType == "REAL" && Value is double)
                    {
                        th.Value = (double)Value;
                    }
                    else if (hs.DataType != null && (hs.DataType == "ANY_INT" || hs.DataType == "SINT" || hs.DataType == "INT" || hs.DataType == "DINT" || hs.DataType == "BYTE" || hs.DataType == "WORD" || hs.DataType == "DWORD") && Value is int)
                    {
                        th.Value = (int)Value;
                    }
                    else // in any other case, always convert value to string
                    {
                        // Invariant culture keeps a decimal point as '.', whatever the machine's
                        // locale. A string with a dot is read as "component.hotspot": "Pump1.Out"
                        // sets SourceComponent "Pump1" and SourceHotspot "Out", and a third part
                        // such as "a.b.c" is dropped.
                        th.Value = Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);

                        String[] split = ((String)th.Value).Split('.');
                        if (split.Length >= 2)
                        {
                            th.SourceComponent = split[0];
                            th.SourceHotspot = split[1];
                        }
                    }

                }
            }
        }
        #endregion

        /// <summary>
        /// Linear search over one list with exact, case-sensitive name matching. The first match
        /// wins when names repeat, and a null list gives null.
        /// </summary>
        protected static GraphicItem FindItemByName(string cName, List<GraphicItem> items)
        {
            if (items == null) return null;
            foreach (GraphicItem g in items)
            {
                if (g.Name == cName) return g;
            }

            return null;
        }

        /// <summary>
        /// Searches only the direct children, not deeper levels of the tree.
        /// </summary>
        public GraphicItem FindItemByName(string cName)
        {
            return GraphicItem.FindItemByName(cName, this.SubGraphic);
        }

        /// <summary>
        /// Finds the first direct child whose ItemType equals cType exactly; items with a null
        /// ItemType are skipped.
        /// </summary>
        protected static GraphicItem FindFirstItemByItemType(string cType, List<GraphicItem> items)
        {
            if (items == null) return null;
            foreach (GraphicItem g in items)
            {
                if (g.ItemType != null && g.ItemType == cType)
                    return g;
            }

            return null;
        }

        public GraphicItem FindFirstItemByItemType(string cType)
        {
            return GraphicItem.FindFirstItemByItemType(cType, this.SubGraphic);
        }

        /// <summary>
        /// Searches the children of the linked type definition, not this item's own children, so it
        /// gives null until Link has set LinkedComponent, and also when the named child is not a
        /// Hotspot.
        /// </summary>
        public Hotspot FindHotspotByName(string cName)
        {
            if (this.LinkedComponent == null) return null;
            GraphicItem g = GraphicItem.FindItemByName(cName, this.LinkedComponent.SubGraphic);
            if (g == null) return null;
            if (g is Hotspot) return (Hotspot)g;
            return null;
        }

        /// <summary>
        /// Both edges are inclusive, so an item at x=10 with width 20 answers true for every Xpos
        /// from 10 through 30.
        /// </summary>
        public virtual bool IsItemAtPos(int Xpos, int Ypos)
        {
            if (Xpos >= this.x && Xpos <= this.x + this.width && Ypos >= this.y && Ypos <= this.y + this.height)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves runtime state after loading. It loads this item's background image, links
        /// library children first and then the rest (setting each one's LinkedComponent from the
        /// project's type definitions and recursing), splits string hotspot values into source
        /// component and hotspot, and finally links this item to its own type, or to itself when it
        /// has none.
        /// </summary>
        public virtual void Link(TProjectManager Project)
        {
            if (this.BackgroundImage != null && this.BackgroundImage != "")
            {
                // A relative image path is first tried under the project folder; a "$(SysPath)"
                // prefix is replaced by the application folder instead, and if the file is still
                // missing the path is tried under the application folder.
                string filename = Project.ProjectBasePath + this.BackgroundImage;
                if (this.BackgroundImage.StartsWith("$(SysPath)")) filename = this.BackgroundImage.Replace("$(SysPath)", Program.AppBinPath);
                if (!File.Exists(filename))
                {
                    filename = (Program.AppBinPath + this.BackgroundImage);
                }

                if (File.Exists(filename))
                {
                    // Backslashes become the platform's directory separator so the stored paths
                    // also open where '/' is used.
                    Image Bmp = Image.FromFile(filename.Replace('\\', Path.DirectorySeparatorChar));

                    // In original-size mode the item takes the image's own pixel size.
                    if (this.ResizeMode == (int)eResizeMode.Original) // no resize
                    {
                        width = Bmp.Width;
                        height = Bmp.Height;
                    }

                    // The image is copied into a new bitmap on a white background and the loaded
                    // image is then disposed. This frees the file, which Image.FromFile keeps
                    // open, and turns transparent pixels white.
                    this.CurrentImage = new Bitmap(Bmp.Width, Bmp.Height);
                    Graphics g = Graphics.FromImage(this.CurrentImage);
                    g.Clear(Color.White); // clears the bitmap
                    g.DrawImage(Bmp, 0, 0);
                    g.Dispose();
                    Bmp.Dispose();
                    Bmp = null;
                }
                else
                {
                    // A missing file gives a 64x64 placeholder in InvalidItemColor with the
                    // missing path written on it, so the item still draws and shows what could not
                    // be found.
                    this.CurrentImage = new Bitmap(64, 64);
                    Graphics g = Graphics.FromImage(this.CurrentImage);
                    g.Clear(GraphicItem.InvalidItemColor);
                    g.FillRectangle(new SolidBrush(GraphicItem.InvalidItemColor), 0, 0, this.width, this.height);
                    g.DrawString(this.BackgroundImage, SystemFonts.DefaultFont, new SolidBrush(Color.Black), new Rectangle(0, 0, this.width, this.height));
                    g.Dispose();
                }
            }

            // Library children are linked in a pass of their own, before any other child resolves
            // its type.
            foreach (GraphicItem g in this.SubGraphic)
            {
                if (g is GraphicItem_Library)
                {
                    g.Link(Project);
                }
            }


            foreach (GraphicItem g in this.SubGraphic)
            {
                if (!(g is GraphicItem_Library))
                {
                    if (g.ItemType != "" && g.ItemType != null)
                    {
                        // The lookup result is stored even when null; DrawItem then draws that
                        // child as a blank box labelled with its type name.
                        GraphicItem Tg = Project.FindTypeDefByName(g.ItemType);
                        g.LinkedComponent = Tg;

                        if (Tg != null)
                        {
                            // An image-backed reference in original-size mode takes the width and
                            // height of its type definition.
                            if (g.ResizeMode == (int)eResizeMode.Original && g.BackgroundImage != null && g.BackgroundImage != "")
                            {
                                // insert block, no need to resize
                                g.width = Tg.width;
                                g.height = Tg.height;
                            }
                        }
                    }
                    g.Link(Project);
                }
            }

            // String values are split again here, since the source fields are not written to XML
            // and must be rebuilt after loading.
            if (this.HotspotsInstance != null)
            {
                foreach (HotspotInstance hs in this.HotspotsInstance)
                {
                    if (hs.Value is String)
                    {
                        String[] split = ((String)hs.Value).Split('.');
                        if (split.Length >= 2)
                        {
                            hs.SourceComponent = split[0];
                            hs.SourceHotspot = split[1];
                        }
                    }
                }
            }
            // An item without a type is a root: it becomes its own type, so its hotspots are its
            // own children.
            if (ItemType == null || ItemType == "")
            {
                LinkedComponent = this; // root component
                return;
            }

            // A parent's Link pass has usually set LinkedComponent already; the lookup here covers
            // items linked on their own.
            if (LinkedComponent == null) LinkedComponent = Project.FindTypeDefByName(this.ItemType);
        }

        /// <summary>
        /// Draws this item by ItemType at its own x and y. show_hs controls hotspot icons: 1 always
        /// draws them, 2 only when the editor's ShowHotspot is on, other values hide them.
        /// Containers pass show_hs + 1 to their children, so a root drawn with 0 gives its children
        /// 1 and the level below 2. Several branches change width and height while drawing.
        /// </summary>
        public virtual void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            GraphicItem e = this;
            Pen linePen = new Pen(Color.FromArgb(e.border_color), e.LineThickness);

            {
                // Library items are cast to GraphicItem_Library to show their LibraryFile in
                // brackets.
                if (e.ItemType == "Library")
                {
                    string text = "[ " + ((GraphicItem_Library)e).LibraryFile + " ]";
                    if (e.ResizeMode == (int)eResizeMode.Original)
                    {
                        e.width = e.GetTextWidth(text) + 2;
                        e.height = e.GetTextHeight(text) + 2;
                    }

                    // The library box is drawn and stored as 200 by 20 pixels.
                    e.width = 200;
                    e.height = 20;

                    if (e.fill_color != 0)
                    {
                        picGraphics.FillRectangle(new SolidBrush(Color.FromArgb(e.fill_color)), e.x, e.y, e.width, e.height);
                    }
                    if (e.LineThickness != 0)
                    {
                        picGraphics.DrawRectangle(linePen, e.x, e.y, e.width - 1, e.height - 1);
                    }

                    // The icon goes at the top-left corner, and the text starts 30 pixels to the
                    // right to clear it.
                    if (File.Exists(Program.AppBinPath + "Icons\\ImgLibrary.png"))
                    {
                        using Image img = Image.FromFile(Program.AppBinPath + "Icons\\ImgLibrary.png");
                        picGraphics.DrawImage(img, e.x, e.y);
                    }
                    picGraphics.DrawString(text, e.Font, new SolidBrush(linePen.Color), new Rectangle(e.x + 30, e.y + 3, e.width - 30, e.height));
                }
                else if (e.ItemType == "Circle" || e.ItemType == "CIRCLE")
                {
                    // Width and height are reduced by 1 so the ellipse outline stays inside the
                    // item's area.
                    if (e.fill_color != 0)
                    {
                        picGraphics.FillEllipse(new SolidBrush(Color.FromArgb(e.fill_color)), e.x, e.y, e.width - 1, e.height - 1);
                    }
                    picGraphics.DrawEllipse(linePen, e.x, e.y, e.width - 1, e.height - 1);
                }
                else if (e.ItemType == "Frame" || e.ItemType == "FRAME")
                {
                    using Font font = new Font("Verdana", 10, FontStyle.Regular);
                    // The frame is widened to at least the title width plus 80; a title measuring
                    // 120 pixels makes it at least 200 wide.
                    int size = e.GetTextWidthForFont(e.FriendlyDescription, font);
                    if (e.width < size + 80) e.width = size + 80;
                    Brush Title = new SolidBrush(Color.PowderBlue);
                    // -1 is Color.White.ToArgb(), the field's default, so frames that keep the
                    // default fill are drawn in PowderBlue.
                    if (e.fill_color != -1) Title = new SolidBrush(Color.FromArgb(e.fill_color));

                    // The title tab is 17 pixels tall and starts 10 pixels in from the left edge;
                    // the body starts 18 pixels below the top.
                    picGraphics.FillRectangle(Title, e.x + 10, e.y, size, 17);
                    picGraphics.FillRectangle(Title, e.x, e.y + 18, e.width, e.height - 18);


                    Brush Text = new SolidBrush(Color.FromArgb(e.border_color));
                    picGraphics.DrawString(e.FriendlyDescription, font, Text, e.x + 10, e.y);
                }
                else if (e.ItemType == "Hotspot" || e.ItemType == "HOTSPOT")
                {
                    // The hotspot icon is read from the application's Images folder on every draw
                    // and disposed straight after.
                    if ((show_hs == 1 || (show_hs == 2 && Editor.ShowHotspot)))
                    {
                        Image hs_image = Image.FromFile((Program.AppBinPath + "Images\\ImgHotspot.png").Replace('\\', Path.DirectorySeparatorChar));
                        picGraphics.DrawImage(hs_image, e.x, e.y);
                        hs_image.Dispose();

                        // No label for Top-level box hotspots
                        if (e.Parent == null || (e.Parent.ItemType != "Brick" && e.Parent.ItemType != "Component" && e.Parent.ItemType != "Box" && e.Parent.ItemType != "Screen" && e.Parent.Name != "MCXParameter" && e.Parent.Name != "MCXAnalogInput" && e.Parent.Name != "MCXDigitalInput" && e.Parent.Name != "MCXAnalogOutput" && e.Parent.Name != "MCXDigitalOutput" && e.Parent.Name != "MCXVirtualAI" && e.Parent.Name != "MCXVirtualDI" && e.Parent.Name != "MCXVirtualAO" && e.Parent.Name != "MCXVirtualDO" && e.Parent.Name != "MCXString"))
                        {
                            // ignore the text if the item is a box or a screen or the entire Root itself
                            if (e.ItemType != "Box" && e.ItemType != "Screen" && e.Description!="null")
                            {
                                Font font2 = new Font("Verdana", 8, FontStyle.Regular);
                                int size2 = e.GetTextWidthForFont(e.FriendlyDescription, font2);

                                Pen PrBlack = new Pen(Color.Black, 1);
                                Brush PrBack = new SolidBrush(Color.LemonChiffon);
                                Brush ShadowBack = new SolidBrush(Color.DarkGray);

                                // The label box sits 17 pixels above the hotspot and is 13 pixels
                                // tall, with a dark grey shadow offset 4 pixels right and 4 down.
                                picGraphics.FillRectangle(ShadowBack, e.x + 4, e.y - 13, size2, 13);
                                picGraphics.FillRectangle(PrBack, e.x, e.y - 17, size2, 13);
                                picGraphics.DrawRectangle(PrBlack, e.x, e.y - 17, size2, 13);

                                Brush Text2 = new SolidBrush(Color.Black);
                                picGraphics.DrawString(e.FriendlyDescription, font2, Text2, e.x, e.y - 17);
                            }
                        }

                        // A selected hotspot gets a cross through the middle of its HotspotSize
                        // square, drawn with the item's border pen.
                        if (Editor.SelectedItems.Contains(e)) // show the crosshair if hotspot is selected
                        {
                            picGraphics.DrawLine(linePen, e.x, e.y + Editor.HotspotSize / 2, e.x + Editor.HotspotSize, e.y + Editor.HotspotSize / 2);
                            picGraphics.DrawLine(linePen, e.x + Editor.HotspotSize / 2, e.y, e.x + Editor.HotspotSize / 2, e.y + Editor.HotspotSize);
                        }
                    }

                }
                else if (e.ItemType == "Rectangle" || e.ItemType == "RECTANGLE" || e.ItemType == "Text" || e.ItemType == "TEXT" || e.ItemType == "Image" || e.ItemType == "IMAGE")
                {
                    // Text items in original-size mode resize to their text plus 2 pixels before
                    // anything is painted.
                    if (e.Text != null && e.ResizeMode == (int)eResizeMode.Original)
                    {
                        e.width = e.GetTextWidth(e.Text) + 2;
                        e.height = e.GetTextHeight(e.Text) + 2;
                    }
                    if (e.fill_color != 0)
                    {
                        picGraphics.FillRectangle(new SolidBrush(Color.FromArgb(e.fill_color)), e.x, e.y, e.width, e.height);
                    }
                    if (e.LineThickness != 0)
                    {
                        picGraphics.DrawRectangle(linePen, e.x, e.y, e.width - 1, e.height - 1);
                    }
                    // DRAW TEXT if it exists
                    if (e.Text != null)
                    {
                        Font fnt = e.Font;
                        StringFormat sf = new StringFormat();
                        // Decodes TextAlignment: for 6, the low bits (6 & 3 = 2) align far right
                        // and the high bits (6 >> 2 = 1) center vertically.
                        if ((e.TextAlignment & 0x3) == 0) sf.Alignment = StringAlignment.Near;
                        else if ((e.TextAlignment & 0x3) == 1) sf.Alignment = StringAlignment.Center;
                        else if ((e.TextAlignment & 0x3) == 2) sf.Alignment = StringAlignment.Far;

                        if (e.TextAlignment >> 2 == 0) sf.LineAlignment = StringAlignment.Near;
                        else if ((e.TextAlignment >> 2) == 1) sf.LineAlignment = StringAlignment.Center;
                        else if ((e.TextAlignment >> 2) == 2) sf.LineAlignment = StringAlignment.Far;

                        picGraphics.DrawString(e.Text, fnt, new SolidBrush(linePen.Color), new Rectangle(e.x, e.y, e.width, e.height), sf);
                    }

                    // DRAW BACKGROUND IMAGE, Resize if needed
                    if (e.BackgroundImage != null && e.BackgroundImage != "")
                    {
                        // CurrentImage comes from Link, so an item with a BackgroundImage must be
                        // linked before it is drawn.
                        Image img = e.CurrentImage;
                        bool skipDraw = false;
                        if (e.ResizeMode == (int)eResizeMode.Original)
                        {
                            e.width = img.Width;
                            e.height = img.Height;
                        }
                        else if (e.ResizeMode == (int)eResizeMode.AspectRatio) // keep ratio
                        {
                            // Keep-ratio scales by the larger of the two ratios, so the image
                            // covers the box. For a 100x50 box and a 200x200 image the ratios are
                            // 0.5 and 0.25; 0.5 wins and the item becomes 100x100.
                            double ratioX = ((double)e.width) / img.Width;
                            double ratioY = ((double)e.height) / img.Height;
                            if (ratioY > ratioX) ratioX = ratioY;// use biggest ratio
                            e.width = (int)Math.Round(img.Width * ratioX);
                            e.height = (int)Math.Round(img.Height * ratioX);
                        }
                        else if (e.ResizeMode == (int)eResizeMode.Crop)
                        {
                            // Crop copies the top-left width-by-height pixels of the image
                            // unscaled; other modes stretch the whole image into the item's
                            // rectangle.
                            picGraphics.DrawImage(img, 
                                new Rectangle(e.x, e.y, e.width, e.height), 
                                new Rectangle(0, 0, e.width, e.height), GraphicsUnit.Pixel);
                            skipDraw = true;
                        }
                        if (!skipDraw)
                            picGraphics.DrawImage(img, e.x, e.y, e.width, e.height);
                    }
                }
                else if (e.ItemType == "VarText")
                {
                    // charHeight is 2 for a FontSize of exactly 1, 1 above 8 (16 gives 1) and 0
                    // otherwise. Size 1 makes the item 32 pixels tall and the others 16.
                    int charHeight = 0; // Height is 16, or 32 if FontSize==16
                    if (e.FontSize == 1.0) charHeight = 2;
                    else if (e.FontSize > 8.0) charHeight = 1;

                    if (charHeight == 1) e.height = 32;
                    else e.height = 16;

                    string str = String.Empty;

                    // Only the first hotspot instance supplies the text.
                    if (e.HotspotsInstance != null && e.HotspotsInstance.Count > 0)
                    {
                        // A literal string without a source component is shown with its quotes
                        // removed.
                        if ((e.HotspotsInstance[0].SourceComponent == null || e.HotspotsInstance[0].SourceComponent == "")
                            && e.HotspotsInstance[0].Value != null && e.HotspotsInstance[0].Value is string && e.HotspotsInstance[0].Value.ToString() != "")
                        {
                            str = (string)e.HotspotsInstance[0].Value;
                            str = str.Replace("\"", "");
                        }
                        else
                        {
                            // A wire from another component's "Text_Value" hotspot shows that
                            // component's Description; the component is searched only among the
                            // project view's direct children.
                            if (e.HotspotsInstance[0].SourceComponent != null && e.HotspotsInstance[0].SourceHotspot == "Text_Value")
                            {
                                GraphicItem SourceComponent = Editor.ProjectView.FindItemByName(e.HotspotsInstance[0].SourceComponent);
                                if (SourceComponent != null)
                                {
                                    str = SourceComponent.Description;

                                    if (str == null)
                                    {
                                        str = string.Empty;
                                    }
                                }
                            }
                            else if (e.HotspotsInstance[0].SourceComponent != null && e.HotspotsInstance[0].Value != null && e.HotspotsInstance[0].Value is string && e.HotspotsInstance[0].Value.ToString() != "" && e.HotspotsInstance[0].Value.ToString().StartsWith("\""))
                            {
                                str = (string)e.HotspotsInstance[0].Value;
                                str = str.Replace("\"", "");
                            }
                        }

                        if (str != string.Empty)
                        {
                            // Width follows the text: at charHeight 0 each character takes 12
                            // screen pixels, so "HELLO" makes the item 60 wide. The factor 2 is
                            // the size of each font pixel in DrawPixelMatrix.
                            if (charHeight == 0) e.width = str.Length * 6 * 2;
                            else if (charHeight == 1) e.width = str.Length * 12 * 2;
                            else if (charHeight == 2) e.width = str.Length * 4 * 2;
                        }
                    }

                    // With no text, the area is filled with '#' characters that fit the current
                    // width; width 100 at charHeight 0 gives 100 / 12 = 8 of them.
                    if (str == string.Empty)
                    {
                        int numCharInArea = 0;

                        if (charHeight == 0) numCharInArea = e.width / 12;
                        else if (charHeight == 1) numCharInArea = e.width / 24;
                        else if (charHeight == 2) numCharInArea = e.width / 8;

                        str = string.Empty;
                        for (int p = 0; p < numCharInArea; p++)
                        {
                            str = str + "#";
                        }
                    }

                    byte[,] bitmap = Editor.ProjectActiveFont.GetStringBitmap(str, charHeight);
                    DrawPixelMatrix(picGraphics, bitmap, e.x, e.y);

                    // Look for the Rectangle_IN hotspot, to get the x,y position
                    GraphicItem CurrentHotspot = null;
                    // LinkedComponent must be set before this point. The test is an OR, so every
                    // child of type "Hotspot" is drawn, as well as any child named Rectangle_IN,
                    // each in its own saved graphics state.
                    for (int j = 0; j < e.LinkedComponent.SubGraphic.Count; j++)
                    {
                        if (e.LinkedComponent.SubGraphic[j].ItemType == "Hotspot" || e.LinkedComponent.SubGraphic[j].Name == "Rectangle_IN")
                        {
                            CurrentHotspot = e.LinkedComponent.SubGraphic[j];
                            if (CurrentHotspot != null)
                            {
                                // Saving and restoring around each child keeps translations, clips
                                // and scales from adding up from one child to the next.
                                GraphicsState transform = picGraphics.Save();
                                picGraphics.TranslateTransform(e.x, e.y);
                                picGraphics.SetClip(new Rectangle(0, 0, e.width, e.height), CombineMode.Intersect);

                                // In the modes other than Original and Crop the child is scaled by
                                // item size over its own size; an item 100 wide with a child 50
                                // wide draws it at twice the size.
                                if (e.ResizeMode != (int)eResizeMode.Original && e.ResizeMode != (int)eResizeMode.Crop)
                                    picGraphics.ScaleTransform((float)(e.width) / (float)(CurrentHotspot.width), (float)(e.height) / (float)(CurrentHotspot.height));

                                CurrentHotspot.DrawItem(Editor, picGraphics, 2);
                                picGraphics.Restore(transform);
                            }
                        }
                    }
                }
                else if (e.ItemType == "Variable")
                {
                    // Sizes the item as VarText does, then shows a placeholder of zeros that fits
                    // the width.
                    int charHeight = 0; // Height is 16, or 32 if FontSize==16
                    if (e.FontSize == 1.0) charHeight = 2;
                    else if (e.FontSize > 8.0) charHeight = 1;

                    if (charHeight == 1) e.height = 32;
                    else e.height = 16;

                    string str = String.Empty;
                    int numCharInArea = 0;

                    if (charHeight == 0) numCharInArea = e.width / 12;
                    else if (charHeight == 1) numCharInArea = e.width / 24;
                    else if (charHeight == 2) numCharInArea = e.width / 8;

                    // When decimals is as large as the character count, numChars is zero or less
                    // and no whole digits are added: width 48 gives 4 characters, and 3 decimals
                    // then draw ".000".
                    int numChars = numCharInArea;

                    // GetPropertyValue("Decimals") puts 0 into a null Tag, as an older file leaves
                    // it. Example: width 96 at charHeight 0 is 8 characters. With 2 decimals that
                    // is 5 digits, a point and 2 digits: "00000.00".
                    int decimals = (int)e.GetPropertyValue("Decimals");
                    if (decimals > 0)  numChars = numCharInArea - decimals - 1; // one decimal point
                    for (int i = 0; i < numChars; i++)
                    {
                        str = str + "0";
                    }
                    if (decimals > 0)
                    {
                        str += ".";
                        for (int i = 0; i < decimals; i++)
                        {
                            str = str + "0";
                        }
                    }
                    byte[,] bitmap = Editor.ProjectActiveFont.GetStringBitmap(str, charHeight);
                    DrawPixelMatrix(picGraphics, bitmap, e.x, e.y);

                    // Look for the Rectangle_IN hotspot, to get the x,y position
                    GraphicItem CurrentHotspot = null;
                    for (int j = 0; j < e.LinkedComponent.SubGraphic.Count; j++)
                    {
                        if (e.LinkedComponent.SubGraphic[j].ItemType == "Hotspot" || e.LinkedComponent.SubGraphic[j].Name == "Rectangle_IN")
                        {
                            CurrentHotspot = e.LinkedComponent.SubGraphic[j];
                            if (CurrentHotspot != null)
                            {
                                GraphicsState transform = picGraphics.Save();
                                picGraphics.TranslateTransform(e.x, e.y);
                                picGraphics.SetClip(new Rectangle(0, 0, e.width, e.height), CombineMode.Intersect);

                                if (e.ResizeMode != (int)eResizeMode.Original && e.ResizeMode != (int)eResizeMode.Crop)
                                    picGraphics.ScaleTransform((float)(e.width) / (float)(CurrentHotspot.width), (float)(e.height) / (float)(CurrentHotspot.height));

                                CurrentHotspot.DrawItem(Editor, picGraphics, 2);
                                picGraphics.Restore(transform);
                            }
                        }
                    }
                }
                else if (e.ItemType == "FormHorizLine")
                {
                    // Draws a 1-pixel white line along the top edge, then the type's hotspots as
                    // in VarText.
                    Pen White = new Pen(Color.White, 1);
                    picGraphics.DrawLine(White, e.x, e.y, e.x + e.width, e.y);

                    // Look for the Rectangle_IN hotspot, to get the x,y position
                    GraphicItem CurrentHotspot = null;
                    for (int j = 0; j < e.LinkedComponent.SubGraphic.Count; j++)
                    {
                        if (e.LinkedComponent.SubGraphic[j].ItemType == "Hotspot" || e.LinkedComponent.SubGraphic[j].Name == "Rectangle_IN")
                        {
                            CurrentHotspot = e.LinkedComponent.SubGraphic[j];
                            if (CurrentHotspot != null)
                            {
                                GraphicsState transform = picGraphics.Save();
                                picGraphics.TranslateTransform(e.x, e.y);
                                picGraphics.SetClip(new Rectangle(0, 0, e.width, e.height), CombineMode.Intersect);

                                if (e.ResizeMode != (int)eResizeMode.Original && e.ResizeMode != (int)eResizeMode.Crop)
                                    picGraphics.ScaleTransform((float)(e.width) / (float)(CurrentHotspot.width), (float)(e.height) / (float)(CurrentHotspot.height));

                                CurrentHotspot.DrawItem(Editor, picGraphics, 2);
                                picGraphics.Restore(transform);
                            }
                        }
                    }
                }
                else if (e.ItemType == "FormVertLine")
                {
                    // Vertical counterpart: a 1-pixel white line down the left edge, then the
                    // type's hotspots.
                    Pen White = new Pen(Color.White, 1);
                    picGraphics.DrawLine(White, e.x, e.y, e.x, e.y + e.height);

                    // Look for the Rectangle_IN hotspot, to get the x,y position
                    GraphicItem CurrentHotspot = null;
                    for (int j = 0; j < e.LinkedComponent.SubGraphic.Count; j++)
                    {
                        if (e.LinkedComponent.SubGraphic[j].ItemType == "Hotspot" || e.LinkedComponent.SubGraphic[j].Name == "Rectangle_IN")
                        {
                            CurrentHotspot = e.LinkedComponent.SubGraphic[j];
                            if (CurrentHotspot != null)
                            {
                                GraphicsState transform = picGraphics.Save();
                                picGraphics.TranslateTransform(e.x, e.y);
                                picGraphics.SetClip(new Rectangle(0, 0, e.width, e.height), CombineMode.Intersect);

                                if (e.ResizeMode != (int)eResizeMode.Original && e.ResizeMode != (int)eResizeMode.Crop)
                                    picGraphics.ScaleTransform((float)(e.width) / (float)(CurrentHotspot.width), (float)(e.height) / (float)(CurrentHotspot.height));

                                CurrentHotspot.DrawItem(Editor, picGraphics, 2);
                                picGraphics.Restore(transform);
                            }
                        }
                    }
                }
                else
                {
                    // Input and output elements draw every child of their type definition (not
                    // only hotspots), each scaled into the item, and then a name label.
                    bool isInputOutputElement = Utils.IsInputOutputElement(e.ItemType);
                    GraphicItem MyItemType = e;

                    if (isInputOutputElement)
                    {
                        // Draw the COMP name text
                        Graphics label = picGraphics;
                        GraphicItem CurrentComponent = null;

                        if (e.LinkedComponent != null)
                        {
                            for (int j = 0; j < e.LinkedComponent.SubGraphic.Count; j++)
                            {
                                CurrentComponent = e.LinkedComponent.SubGraphic[j];
                                if (CurrentComponent != null)
                                {
                                    GraphicsState transform = picGraphics.Save();
                                    picGraphics.TranslateTransform(e.x, e.y);
                                    picGraphics.SetClip(new Rectangle(0, 0, e.width, e.height), CombineMode.Intersect);
                                    if (e.ResizeMode != (int)eResizeMode.Original && e.ResizeMode != (int)eResizeMode.Crop)
                                        picGraphics.ScaleTransform((float)(e.width) / (float)(CurrentComponent.width), (float)(e.height) / (float)(CurrentComponent.height));

                                    CurrentComponent.DrawItem(Editor, picGraphics, 2);
                                    picGraphics.Restore(transform);
                                }
                            }
                        }

                        // The label is right-aligned 10 pixels inside the item's right edge: at
                        // x=100 and width 200, a 60-pixel label starts at 230.
                        int TextWidth = e.GetTextWidthForFont(e.FriendlyDescription, GraphicItem.DefaultFont);

                        Brush Text = new SolidBrush(Color.Black);

                        label.DrawString(e.FriendlyDescription, GraphicItem.DefaultFont, Text, (float)(e.x + e.width - TextWidth - 10), (float)e.y);
                        // Returning here skips the resize and recursion steps below for input and
                        // output elements.
                        return;
                    }
                    else
                    {
                        if (e.ItemType == "" || e.ItemType == null)
                        {
                            // The project view itself is drawn without a fill or border; other
                            // untyped containers get both.
                            if (e != Editor.ProjectView)
                            {
                                if (e.fill_color != 0)
                                {
                                    picGraphics.FillRectangle(new SolidBrush(Color.FromArgb(e.fill_color)), e.x, e.y, e.width, e.height);
                                }
                                if (e.LineThickness != 0)
                                {
                                    picGraphics.DrawRectangle(linePen, e.x, e.y, e.width - 1, e.height - 1);
                                }
                            }
                        }
                        else // not an internal not null type -> it is a Reference to a Component or a Resource
                        {
                            // GraphicItem_Component items keep themselves as the type and so draw
                            // their own children below; other typed items draw their type
                            // definition.
                            if (!(e is GraphicItem_Component))
                            {
                                MyItemType = e.LinkedComponent;
                            }

                            // component not found, draw a 'blank' component
                            if (MyItemType == null)
                            {
                                // An unresolved type is drawn as a LightSteelBlue Text box that
                                // shows the missing type name, sized like the item.
                                MyItemType = new GraphicItem();
                                MyItemType.border_color = Color.Black.ToArgb();
                                MyItemType.LineThickness = 1;
                                MyItemType.fill_color = InvalidItemColor.ToArgb();
                                MyItemType.Text = e.ItemType;
                                MyItemType.width = e.width;
                                MyItemType.height = e.height;
                                MyItemType.ItemType = "Text";
                            }
                        }
                    }

                    // Save and an intersected clip stand for a container, whose nested clips
                    // Mono's libgdiplus misplaces.
                    GraphicsState transform2 = picGraphics.Save();

                    // resize to component if needed
                    if (e.ResizeMode == (int)eResizeMode.Original)
                    {
                        // Original mode takes the type definition's size.
                        e.width = MyItemType.width;
                        e.height = MyItemType.height;
                    }
                    else if (e.ResizeMode == (int)eResizeMode.AspectRatio)
                    {
                        // Keep-ratio here uses the smaller ratio, so the type fits inside the box.
                        // A 100x50 box with a 200x200 type gives 0.5 and 0.25; 0.25 wins and the
                        // item becomes 50x50.
                        double ratioX = ((double)e.width) / MyItemType.width;
                        double ratioY = ((double)e.height) / MyItemType.height;
                        if (ratioY < ratioX) ratioX = ratioY;// use smallest ratio
                        e.width = (int)Math.Round(MyItemType.width * ratioX);
                        e.height = (int)Math.Round(MyItemType.height * ratioX);
                    }

                    // Translating first puts the clip rectangle at the item's own origin; scaling
                    // comes after the clip, so the clip keeps the item's unscaled size.
                    picGraphics.TranslateTransform(e.x, e.y);
                    picGraphics.SetClip(new Rectangle(0, 0, e.width, e.height), CombineMode.Intersect);
                    if (e.ResizeMode != (int)eResizeMode.Original && e.ResizeMode != (int)eResizeMode.Crop)
                        picGraphics.ScaleTransform((float)(e.width) / (float)(MyItemType.width), (float)(e.height) / (float)(MyItemType.height));

                    // draw loop here
                    if (MyItemType != e)
                    {
                        // A type definition is one object shared by all its instances, so its x
                        // and y are set to 0 for the draw, making it appear at the translated
                        // origin, and then put back.
                        int backupX = MyItemType.x;
                        int backupY = MyItemType.y;
                        MyItemType.x = 0;
                        MyItemType.y = 0;

                        // A hovered item that is not selected draws its type with show_hs 0. When
                        // that type is a plain container, its children then get 1 and always show
                        // their hotspots, while drawing with 2 would give them 3 and hide them.
                        if (e == Editor.MouseOverItem && e != Editor.SelectedItem)
                            MyItemType.DrawItem(Editor, picGraphics, 0);
                        else
                            MyItemType.DrawItem(Editor, picGraphics, show_hs);

                        MyItemType.x = backupX;
                        MyItemType.y = backupY;
                    }
                    else if (e.SubGraphic != null)
                    {
                        // Untyped containers and component items draw their own children, one
                        // hotspot level deeper.
                        DrawItemList(Editor, picGraphics, e.SubGraphic, show_hs + 1, e);
                    }

                    picGraphics.Restore(transform2);
                }
            }
        }

        /// <summary>
        /// Draws a list of sibling items in two passes: first every item, with a selection
        /// rectangle around selected ones, then the wires for every hotspot instance, so wires are
        /// painted on top of the items. Root is the containing item, used as the source of wires
        /// with an empty source name.
        /// </summary>
        protected static void DrawItemList(MCXBlocksEditor Editor, Graphics picGraphics, List<GraphicItem> items, int show_hs, GraphicItem Root)
        {
            foreach (GraphicItem g in items)
            {
                g.DrawItem(Editor, picGraphics, show_hs);

                // Hotspots and line items get no selection rectangle; the hotspot branch of
                // DrawItem draws its own crosshair instead.
                if (Editor.SelectedItems.Contains(g))
                {
                    // draw selected rectangle
                    if (!(g is Hotspot) && !(g is GraphicItem_Line))
                        picGraphics.DrawRectangle(Editor.SelectedItemPen, g.x, g.y, g.width - 1, g.height - 1);
                }
            }

            foreach (GraphicItem g in items)
            {
                GraphicItem ComponentType = g.LinkedComponent;

                if (ComponentType != null && g.HotspotsInstance != null)
                {
                    // This is the horizontal offset for the first wire's vertical leg, 15 px
                    // outside the item. Each sharp connection drawn adds 10 (below), so
                    // parallel wires into the same item do not overlap. The offset starts again at
                    // 15 for every item.
                    int numSelfConnections = 15;

                    for (int i = 0; i < g.HotspotsInstance.Count; i++)
                    {
                        HotspotInstance hsi = g.HotspotsInstance[i];
                        bool drawConnection = true;

                        Hotspot DestinationHotspot = g.FindHotspotByName(hsi.Name);
                        // The source is searched only among the siblings in this list.
                        GraphicItem SourceComponent = GraphicItem.FindItemByName(hsi.SourceComponent, items);
                        // An empty source name means the wire comes from the containing item
                        // (Root), not a sibling. Only then are the source coordinates left
                        // unshifted below.
                        if (hsi.SourceComponent == "") // this component
                        {
                            SourceComponent = Root;
                        }

                        // An item whose type is itself a Hotspot uses that hotspot as the
                        // destination.
                        if (DestinationHotspot == null && ComponentType is Hotspot)
                        {
                            DestinationHotspot = (Hotspot)ComponentType;
                        }

                        // The entry is dropped from the item's own list while drawing; RemoveAt
                        // shifts later entries down by one.
                        if (DestinationHotspot == null)
                        {
                            // The hotspot was probably REMOVED => so delete it from the list
                            g.HotspotsInstance.RemoveAt(i);

                            i--; // to adjust the index
                        }
                        else
                        {

                            if (SourceComponent != null)
                            {
                                GraphicItem SourceComponentType = SourceComponent.LinkedComponent;

                                Hotspot SourceHotspot = SourceComponent.FindHotspotByName(hsi.SourceHotspot);

                                if (DestinationHotspot != null && SourceHotspot != null)
                                {

                                    // Endpoints start as the hotspot offsets inside their items.
                                    int dX = DestinationHotspot.HotspotX;
                                    int dY = DestinationHotspot.HotspotY;

                                    int sX = SourceHotspot.HotspotX;
                                    int sY = SourceHotspot.HotspotY;

                                    // self referencing hotspots on 'root' type defs use the hotspot center
                                    if (DestinationHotspot == ComponentType)
                                    {
                                        // A hotspot that is its own type definition connects at
                                        // the center of its HotspotSize square.
                                        dX = Hotspot.HotspotSize / 2;
                                        dY = dX;
                                    }

                                    // For the scaling modes the hotspot position is divided by
                                    // type size over item size: a hotspot at x=40 in a type 200
                                    // wide, on an item 100 wide, gives 40 / 2 = 20.
                                    if (g.ResizeMode >= 2)
                                    {
                                        dX = (int)(((float)DestinationHotspot.x) / (ComponentType.width / (float)g.width));
                                        dY = (int)(((float)DestinationHotspot.y) / (ComponentType.height / (float)g.height));
                                    }
                                    if (SourceComponentType != null && SourceComponent.ResizeMode >= 2)
                                    {
                                        sX = (int)(((float)SourceHotspot.x) / (SourceComponentType.width / (float)SourceComponent.width));
                                        sY = (int)(((float)SourceHotspot.y) / (SourceComponentType.height / (float)SourceComponent.height));
                                    }

                                    // Offsets become coordinates in the list's container by adding
                                    // the item's position.
                                    dX = g.x + dX;
                                    dY = g.y + dY;
                                    // A wire from the containing item keeps its source point
                                    // relative to the container origin, which the caller has
                                    // already translated to.
                                    if (hsi.SourceComponent != "")
                                    {
                                        sX = SourceComponent.x + sX;
                                        sY = SourceComponent.y + sY;
                                    }

                                    Pen p = Editor.ConnectionPen;

                                    // DRAW SELECTED COMPONENT PROPERTIES
                                    if ((Utils.IsProjectResource(SourceComponent.ItemType) || Utils.IsMcxBoardElement(g.ItemType)) && SourceComponent == Editor.SelectedItem)
                                    {
                                        // The pen is cloned so the editor's shared ConnectionPen
                                        // is never changed.
                                        Pen newPen = (Pen)p.Clone();
                                        newPen.Color = Editor.SelectedItemPen.Color;
                                        newPen.Width = Editor.SelectedItemPen.Width;
                                        p = newPen;
                                    }

                                    if (g == Editor.SelectedItem)
                                    {
                                        Pen newPen = (Pen)p.Clone();
                                        newPen.Color = Editor.SelectedItemPen.Color;
                                        newPen.Width = Editor.SelectedItemPen.Width;
                                        p = newPen;
                                    }

                                    // A sharp wire is four segments: out from the source to sMid,
                                    // across at the source's height to dMid, down or up to the
                                    // destination's height, and in to the destination point.
                                    if (Editor.SharpConnection)
                                    {
                                        int dMid;
                                        int sMid;

                                        // dMid goes to the nearer side of the destination item,
                                        // pushed out by the running offset. For g.x=100, width 50
                                        // and dX=105, the left edge is nearer (5 against 45), so
                                        // dMid is 100 - 15 = 85.
                                        if (Math.Abs(g.x - dX) <= Math.Abs((g.x + g.width) - dX))
                                            dMid = g.x - numSelfConnections;
                                        else
                                            dMid = g.x + g.width + numSelfConnections;

                                        // The source leg ends at the nearer edge of the source
                                        // item, except when the source is the project view or a
                                        // component, where it starts straight at sX.
                                        if (Editor.ProjectView != SourceComponent && !(SourceComponent is GraphicItem_Component))
                                        {
                                            if (Math.Abs(SourceComponent.x - sX) <= Math.Abs((SourceComponent.x + SourceComponent.width) - sX))
                                                sMid = SourceComponent.x;
                                            else
                                                sMid = SourceComponent.x + SourceComponent.width;
                                        }
                                        else
                                        {
                                            sMid = sX;
                                        }

                                        picGraphics.DrawLine(p, sX, sY, sMid, sY);
                                        picGraphics.DrawLine(p, sMid, sY, dMid, sY);
                                        picGraphics.DrawLine(p, dMid, sY, dMid, dY);
                                        picGraphics.DrawLine(p, dMid, dY, dX, dY);

                                        // Each sharp wire into this item moves the next one 10
                                        // pixels further out, giving 15, 25, 35 and so on.
                                        numSelfConnections += 10;
                                    }
                                    else
                                    {
                                        picGraphics.DrawLine(p, sX, sY, dX, dY);
                                    }

                                    // the connection is drawn, no external link label needed
                                    drawConnection = false;
                                }
                            }
                            // A hotspot with a value but no drawn wire shows that value as a label
                            // outside the item.
                            if (drawConnection && hsi.Value != null)
                            {
                                g.DrawExternalLink(Editor, picGraphics, DestinationHotspot, hsi.Value.ToString());
                            }
                        }
                    }
                }
            }
        }

        // need an editor vs and hotspot with a default value
        private void DrawExternalLink(MCXBlocksEditor Editor, Graphics picGraphics, Hotspot Hotspot, String Value)
        {
            int margin = 5;
            Font linkFont = new Font(DefaultFont, FontStyle.Italic);
            Pen linePen = Editor.ConnectionPen;

            Rectangle rect;
            rect = new Rectangle();
            SizeF size = picGraphics.MeasureString(Value, linkFont);
            rect.Width = (int)(size.Width + 2);
            rect.Height = (int)(size.Height + 2);
            rect.X = x - rect.Width - margin;
            rect.Y = y + Hotspot.HotspotY - rect.Height / 2;

            if (Hotspot.Visible)
            {
                picGraphics.DrawString(Value, linkFont, new SolidBrush(linePen.Color), rect);
                picGraphics.DrawLine(linePen, x + Hotspot.HotspotX, y + Hotspot.HotspotY, x - margin, y + Hotspot.HotspotY);
            }
        }

        /// <summary>
        /// Finds which hotspot of the linked type lies under a point given in container
        /// coordinates. The point is shifted into the item and scaled into type coordinates: for an
        /// item 100 wide whose type is 200 wide, an offset of 30 becomes 60. The hit square grows
        /// with the same factor but is never smaller than HotspotSize.
        /// </summary>
        public virtual Hotspot FindHotspot(int x, int y)
        {
            GraphicItem LC = LinkedComponent;
            if (LC == null) return null;

            x -= this.x;
            y -= this.y;

            x = (int)Math.Round(((double)x) * LC.width / width);
            y = (int)Math.Round(((double)y) * LC.height / height);
            int hsSize = Math.Max(Hotspot.HotspotSize, (int)Math.Round(((double)Hotspot.HotspotSize) * LC.width / width));

            foreach (GraphicItem GI in LC.SubGraphic)
            {
                if (GI is Hotspot)
                {
                    Hotspot hs = (Hotspot)GI;
                    // The first hotspot in the type's child order whose square contains the point
                    // wins when squares overlap.
                    if (x >= hs.x && x <= hs.x + hsSize && y >= hs.y && y <= hs.y + hsSize)
                        return hs;
                }
            }

            return null; // not found
        }

        /// <summary>
        /// Null is ignored; the child's Parent is set before it is appended.
        /// </summary>
        public virtual void AddItem(GraphicItem g)
        {
            if (g != null)
            {
                g.Parent = this;
                this.SubGraphic.Add(g);
            }
        }

        public virtual void RemoveItem(GraphicItem g)
        {
            if (g != null)
            {
                g.LinkedComponent = null; // important

                // Only a direct child is removed from this list; items deeper in the tree stay
                // where they are.
                this.SubGraphic.Remove(g);
            }
        }

        /// <summary>
        /// Paints a glyph matrix with each cell as a 2x2 block, blue for 0 and white otherwise,
        /// taking the first index as the column; 6 columns cover 12 screen pixels.
        /// </summary>
        void DrawPixelMatrix(Graphics g, byte[,] bitmap, int xLeft, int yTop)
        {
            int p = 2;  // pixel size

            Brush b;

            for (int y = 0; y < bitmap.GetLength(1); y++)
            {
                for (int x = 0; x < bitmap.GetLength(0); x++)
                {
                    if (bitmap[x, y] == 0) b = Brushes.Blue; else b = Brushes.White;
                    g.FillRectangle(b, xLeft + x * p, yTop + y * p, p, p);
                }
            }
        }
    }
}
