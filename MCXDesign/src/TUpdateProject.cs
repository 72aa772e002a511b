/*
 * Defines the legacy item classes for parameters, analog and digital inputs and outputs, and
 * alarms, plus TUpdateProject, which converts projects saved in that older layout. Most of the
 * item classes draw a box with a fixed icon, centred text and hotspot circles, and map a click to
 * a Hotspot of their LinkedComponent. UpdateProject fixes the misspelled view name on every
 * project. When EditorVer is below 100 it also walks the whole item tree: it drops library items
 * not named Library, replaces legacy items with GraphicItem_VarRef and turns plain containers with
 * children into GraphicItem_Component.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using MCXShape;
using MCXDesign;
using MCXDesign.Properties;
using Nevron.Rendering;
using LandeTec;
using Ionic.Zip;
using System.Drawing.Printing;
using System.ComponentModel;

namespace MCXDesign
{
    /// <summary>
    /// Legacy parameter item: a box with the project setup icon and one hotspot at its right edge.
    /// </summary>
    public class GraphicItem_Param : GraphicItem
    {
        /// <summary>
        /// When null, the item shows its own Name; otherwise it shows the parameter's Description.
        /// </summary>
        public MCXShape.Parameter p = null;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            using Pen penBD =new Pen(Color.FromArgb(border_color),LineThickness);


            if (p == null)
            {
                Text = Name;
            }
            else
            {
                Text = p.Description;
            }

            // Only items whose ResizeMode is Original are forced to 205 by 25 pixels, and this
            // happens on every draw; other modes keep their stored size. A null Text skips both
            // the resize and the text drawing.
            if ((Text != null) && (ResizeMode == (int)eResizeMode.Original))
            {
                width = 205;
                height = 25;
            }

            // The icon is read from disk on every draw and disposed at once; a missing file makes
            // Image.FromFile throw from inside the paint.
            Image Bitmap = Image.FromFile(Program.AppBinPath + "Images\\EL_MSSM_ProjectSetup.png");
            picGraphics.DrawImage(Bitmap, x, y);
            Bitmap.Dispose();

            if (Text != null)
            {
                Font aFont = Font;

                StringFormat s = new StringFormat();
                s.Alignment = StringAlignment.Center;
                s.LineAlignment = StringAlignment.Center;
                using SolidBrush brushBD = new SolidBrush(penBD.Color);
                // Text is centred both ways within the item's bounds, in the border colour.
                picGraphics.DrawString(Text, aFont, brushBD, new Rectangle(x, y, width, height), s);
            }

            //Draw hotspot
            if ((show_hs == 1 && Editor.ShowHotspot) || ((this == Editor.MouseOverItem) && (this != Editor.SelectedItem)))
            {
                using SolidBrush brushHS = new SolidBrush(Editor.HotspotColor);
                // Places the circle flush with the right edge, 7 pixels below the top: with x 100
                // and width 205 it starts at 305 minus HotspotSize.
                picGraphics.FillEllipse(brushHS, (x + width) - Hotspot.HotspotSize, y+7, Hotspot.HotspotSize, Hotspot.HotspotSize);
            }
        }

        /// <summary>
        /// Returns null for an item with no linked component; otherwise the component's first sub
        /// item must be a Hotspot, or the cast throws.
        /// </summary>
        public override Hotspot FindHotspot(int x, int y)
        {
            GraphicItem LinkComponent = LinkedComponent;
            if (LinkComponent == null)
                return null;

            // The parameters shadow the position fields, so this turns the click into coordinates
            // relative to the item's top left corner.
            x -= this.x;
            y -= this.y;

            // Only the horizontal offset decides the result; the vertical offset is made relative
            // but not compared here.
            if (x >= width - Hotspot.HotspotSize)
            {
                return (Hotspot)LinkComponent.SubGraphic[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Legacy analog input item, drawn like the parameter item with its own icon and a right-edge
    /// hotspot.
    /// </summary>
    public class GraphicItem_AnalogInput : GraphicItem
    {
        public MCXShape.AnalogInputConfig p = null;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            using Pen penBD = new Pen(Color.FromArgb(border_color), LineThickness);


            if (p == null)
            {
                Text = Name;
            }
            else
            {
                // Uses the item's own Description, not a field of p.
                Text = Description;
            }

            if ((Text != null) && (ResizeMode == (int)eResizeMode.Original))
            {
                width = 205;
                height = 25;
            }

            Image Bitmap = Image.FromFile(Program.AppBinPath + "Images\\EL_MSSM_ProjectAI.png");
            picGraphics.DrawImage(Bitmap, x, y);
            Bitmap.Dispose();

            if (Text != null)
            {
                Font aFont = Font;

                StringFormat s = new StringFormat();
                s.Alignment = StringAlignment.Center;
                s.LineAlignment = StringAlignment.Center;
                using SolidBrush brushBD = new SolidBrush(penBD.Color);
                picGraphics.DrawString(Text, aFont, brushBD, new Rectangle(x, y, width, height), s);
            }

            //Draw hotspot
            if ((show_hs == 1 && Editor.ShowHotspot) || ((this == Editor.MouseOverItem) && (this != Editor.SelectedItem)))
            {
                using SolidBrush brushHS = new SolidBrush(Editor.HotspotColor);
                picGraphics.FillEllipse(brushHS, (x + width) - Hotspot.HotspotSize, y+7, Hotspot.HotspotSize, Hotspot.HotspotSize);
            }
        }

        public override Hotspot FindHotspot(int x, int y)
        {
            GraphicItem LinkComponent = LinkedComponent;
            if (LinkComponent == null)
                return null;

            x -= this.x;
            y -= this.y;

            if (x >= width - Hotspot.HotspotSize)
            {
                return (Hotspot)LinkComponent.SubGraphic[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Legacy digital input item: same drawing and hit test as the analog input, only the icon
    /// differs.
    /// </summary>
    public class GraphicItem_DigitalInput : GraphicItem
    {
        public MCXShape.DigitalIOConfig p = null;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            using Pen penBD = new Pen(Color.FromArgb(border_color), LineThickness);


            if (p == null)
            {
                Text = Name;
            }
            else
            {
                Text = Description;
            }

            if ((Text != null) && (ResizeMode == (int)eResizeMode.Original))
            {
                width = 205;
                height = 25;
            }

            Image Bitmap = Image.FromFile(Program.AppBinPath + "Images\\EL_MSSM_ProjectDI.png");
            picGraphics.DrawImage(Bitmap, x, y);
            Bitmap.Dispose();

            if (Text != null)
            {
                Font aFont = Font;

                StringFormat s = new StringFormat();
                s.Alignment = StringAlignment.Center;
                s.LineAlignment = StringAlignment.Center;
                using SolidBrush brushBD = new SolidBrush(penBD.Color);
                picGraphics.DrawString(Text, aFont, brushBD, new Rectangle(x, y, width, height), s);
            }

            //Draw hotspot
            if ((show_hs == 1 && Editor.ShowHotspot) || ((this == Editor.MouseOverItem) && (this != Editor.SelectedItem)))
            {
                using SolidBrush brushHS = new SolidBrush(Editor.HotspotColor);
                picGraphics.FillEllipse(brushHS, (x + width) - Hotspot.HotspotSize, y+7, Hotspot.HotspotSize, Hotspot.HotspotSize);
            }
        }

        public override Hotspot FindHotspot(int x, int y)
        {
            GraphicItem LinkComponent = LinkedComponent;
            if (LinkComponent == null)
                return null;

            x -= this.x;
            y -= this.y;

            if (x >= width - Hotspot.HotspotSize)
            {
                return (Hotspot)LinkComponent.SubGraphic[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Legacy analog output item: its single hotspot sits on the left edge instead of the right.
    /// </summary>
    public class GraphicItem_AnalogOutput : GraphicItem
    {
        public MCXShape.AnalogOutputConfig p = null;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            using Pen penBD = new Pen(Color.FromArgb(border_color), LineThickness);


            if (p == null)
            {
                Text = Name;
            }
            else
            {
                Text = Description;
            }

            if ((Text != null) && (ResizeMode == (int)eResizeMode.Original))
            {
                width = 205;
                height = 25;
            }

            Image Bitmap = Image.FromFile(Program.AppBinPath + "Images\\EL_MSSM_ProjectAO.png");
            picGraphics.DrawImage(Bitmap, x, y);
            Bitmap.Dispose();

            if (Text != null)
            {
                Font aFont = Font;

                StringFormat s = new StringFormat();
                s.Alignment = StringAlignment.Center;
                s.LineAlignment = StringAlignment.Center;
                using SolidBrush brushBD = new SolidBrush(penBD.Color);
                picGraphics.DrawString(Text, aFont, brushBD, new Rectangle(x, y, width, height), s);
            }

            //Draw hotspot
            if ((show_hs == 1 && Editor.ShowHotspot) || ((this == Editor.MouseOverItem) && (this != Editor.SelectedItem)))
            {
                using SolidBrush brushHS = new SolidBrush(Editor.HotspotColor);
                // Circle on the left edge, 7 pixels below the top.
                picGraphics.FillEllipse(brushHS, x, y + 7, Hotspot.HotspotSize, Hotspot.HotspotSize);
            }
        }

        public override Hotspot FindHotspot(int x, int y)
        {
            GraphicItem LinkComponent = LinkedComponent;
            if (LinkComponent == null)
                return null;

            x -= this.x;
            y -= this.y;

            // Strict bound: any relative offset below HotspotSize matches, negative ones included.
            if (x < Hotspot.HotspotSize)
            {
                return (Hotspot)LinkComponent.SubGraphic[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Legacy digital output item: it keeps the base GraphicItem drawing and hit test, and only
    /// draws its Text again, centred, on top.
    /// </summary>
    public class GraphicItem_DigitalOutput : GraphicItem
    {
        public MCXShape.DigitalIOConfig p = null;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            base.DrawItem(Editor, picGraphics, show_hs);

            using Pen penBD = new Pen(Color.FromArgb(border_color), LineThickness);

            Font aFont = Font;

            StringFormat s = new StringFormat();
            s.Alignment = StringAlignment.Center;
            s.LineAlignment = StringAlignment.Center;
            using SolidBrush brushBD = new SolidBrush(penBD.Color);
            // Text is drawn here without the null check the other item classes make.
            picGraphics.DrawString(Text, aFont, brushBD, new Rectangle(x, y, width, height), s);
        }
    }

    /// <summary>
    /// Legacy alarm item with a hotspot on each side, mapped to the linked component's first and
    /// second sub items.
    /// </summary>
    public class GraphicItem_Alarm : GraphicItem
    {
        public MCXShape.Alarm p = null;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            using Pen penBD = new Pen(Color.FromArgb(border_color), LineThickness);


            if (p == null)
            {
                Text = Name;
            }
            else
            {
                Text = p.Description;
            }

            if ((Text != null) && (ResizeMode == (int)eResizeMode.Original))
            {
                width = 205;
                height = 25;
            }

            Image Bitmap = Image.FromFile(Program.AppBinPath + "Images\\EL_MSSM_ProjectAlarm.png");
            picGraphics.DrawImage(Bitmap, x, y);
            Bitmap.Dispose();

            if (Text != null)
            {
                Font aFont = Font;

                StringFormat s = new StringFormat();
                s.Alignment = StringAlignment.Center;
                s.LineAlignment = StringAlignment.Center;
                using SolidBrush brushBD = new SolidBrush(penBD.Color);
                picGraphics.DrawString(Text, aFont, brushBD, new Rectangle(x, y, width, height), s);
            }

            //Draw hotspot
            if ((show_hs == 1 && Editor.ShowHotspot) || ((this == Editor.MouseOverItem) && (this != Editor.SelectedItem)))
            {
                using SolidBrush brushHS = new SolidBrush(Editor.HotspotColor);
                picGraphics.FillEllipse(brushHS, x, y + 7, Hotspot.HotspotSize, Hotspot.HotspotSize);

                picGraphics.FillEllipse(brushHS, (x + width) - Hotspot.HotspotSize, y+7, Hotspot.HotspotSize, Hotspot.HotspotSize);
            }
        }

        public override Hotspot FindHotspot(int x, int y)
        {
            GraphicItem LinkComponent = LinkedComponent;
            if (LinkComponent == null)
                return null;

            x -= this.x;
            y -= this.y;

            // The left strip is tested first, with an inclusive bound. If HotspotSize were 10,
            // offsets up to 10 would hit SubGraphic[0] and offsets from width minus 10 would hit
            // SubGraphic[1]. In a box narrower than the two strips, the left side wins.
            if (x <= Hotspot.HotspotSize)
            {
                return (Hotspot)LinkComponent.SubGraphic[0];
            }

            if (x >= width - Hotspot.HotspotSize)
            {
                // The linked component must have at least two sub items, and the second must be a
                // Hotspot, or this throws.
                return (Hotspot)LinkComponent.SubGraphic[1];
            }

            return null;
        }
    }

    /// <summary>
    /// Upgrades a loaded project in place; the instance exists only to carry Prj through the
    /// recursive walk.
    /// </summary>
    class TUpdateProject
    {
        /// <summary>
        /// Set by UpdateStructure(MCXBlocksProject) and read when legacy items are converted, so
        /// the GraphicItem overload must not reach such items on a fresh instance before that.
        /// </summary>
        MCXBlocksProject Prj = null;

        static TProjectManager ReadOldProject(string cPathname)
        {
            return null;
        }

        public static void UpdateProject(MCXBlocksProject prj)
        {
            // This rename runs for every project, whatever its version, and touches only the
            // top-level views.
            foreach (GraphicItem g in prj.Views)
            {
                if (g.Name == "Sytem")
                    g.Name = "System";
            }

            // Projects at EditorVer 100 or above keep their structure; only older ones are walked.
            if (prj.EditorVer >= 100) return;

            TUpdateProject Update = new TUpdateProject();
            Update.UpdateStructure(prj);
        }

        public void UpdateStructure(MCXBlocksProject prj)
        {
            Prj = prj;
            foreach (GraphicItem g in prj.Views)
            {
                if (g.Name == "Sytem")
                    g.Name = "System";

                // Recurses into each view's children; the view itself is never converted.
                UpdateStructure(g);
            }
        }

        public void UpdateStructure(GraphicItem g)
        {
            // Count is read on each pass because the list shrinks when items are removed.
            for (int i = 0; i < g.SubGraphic.Count; i++)
            {
                // Library items with any other name are dropped.
                if (g.SubGraphic[i] is GraphicItem_Library && g.SubGraphic[i].Name != "Library")
                {
                    g.SubGraphic.RemoveAt(i);
                    // Steps back so the item that moved into slot i is not skipped: removing at 2
                    // sets i to 1, and the loop's increment returns to 2.
                    i--;
                    continue;
                }

                // These six legacy classes are replaced by one GraphicItem_VarRef in the same
                // slot; the new ItemType chosen below depends on the copied ItemType string, not
                // on the class.
                if (g.SubGraphic[i] is GraphicItem_AnalogInput ||
                    g.SubGraphic[i] is GraphicItem_AnalogOutput ||
                    g.SubGraphic[i] is GraphicItem_DigitalInput ||
                    g.SubGraphic[i] is GraphicItem_DigitalOutput ||
                    g.SubGraphic[i] is GraphicItem_Param ||
                    g.SubGraphic[i] is GraphicItem_Alarm
                    )
                {
                    GraphicItem_VarRef VarRef = new GraphicItem_VarRef();

                    // Properties are copied first, then position and HotspotsInstance are set
                    // again explicitly, so the new item keeps the old item's values for them.
                    TProjectManager.CopyProperties(VarRef, g.SubGraphic[i]);

                    VarRef.x = g.SubGraphic[i].x;
                    VarRef.y = g.SubGraphic[i].y;
                    VarRef.HotspotsInstance = g.SubGraphic[i].HotspotsInstance;
                    g.SubGraphic[i] = VarRef;

                    // An empty value is seeded with a semicolon, so outputs named A and B then
                    // give ";A;B;". An existing value is extended, not replaced.
                    if (Prj.UserVirtualFunction == null || Prj.UserVirtualFunction == "")
                        Prj.UserVirtualFunction = ";";

                    // Only outputs are recorded in UserVirtualFunction; inputs just get their
                    // virtual ItemType, and any other ItemType is left unchanged.
                    if (VarRef.ItemType == "MCXDigitalOutput")
                    {
                        VarRef.ItemType = "MCXVirtualDO";
                        Prj.UserVirtualFunction += VarRef.Name + ";";
                    }
                    else if (VarRef.ItemType == "MCXAnalogOutput")
                    {
                        VarRef.ItemType = "MCXVirtualAO";
                        Prj.UserVirtualFunction += VarRef.Name + ";";
                    }
                    else if (VarRef.ItemType == "MCXDigitalInput")
                    {
                        VarRef.ItemType = "MCXVirtualDI";
                    }
                    else if (VarRef.ItemType == "MCXAnalogInput")
                    {
                        VarRef.ItemType = "MCXVirtualAI";
                    }

                    // Converted items are not walked further, so their children stay as they were.
                    continue;
                }

                // Matches only items of exactly the base GraphicItem class, with ItemType equal to
                // the empty string (null does not match) and at least one child.
                if (g.SubGraphic[i].GetType() == typeof(GraphicItem) && g.SubGraphic[i].ItemType == "" && g.SubGraphic[i].SubGraphic.Count > 0)
                {
                    GraphicItem_Component Comp = new GraphicItem_Component();

                    TProjectManager.CopyProperties(Comp, g.SubGraphic[i]);

                    Comp.ItemType = "Component";
                    Comp.x = g.SubGraphic[i].x;
                    Comp.y = g.SubGraphic[i].y;
                    Comp.HotspotsInstance = g.SubGraphic[i].HotspotsInstance;

                    // The new component shares the old child list rather than getting a new one.
                    Comp.SubGraphic = g.SubGraphic[i].SubGraphic;
                    Comp.InnerLogic = new GraphicItem();
                    // The new inner logic area gets a fixed size of 1000 by 1000.
                    Comp.InnerLogic.width = 1000;
                    Comp.InnerLogic.height = 1000;

                    //Move hotspots to the new inner logic object
                    for(int j = 0; j < Comp.SubGraphic.Count; j++)
                    {
                        // For each Hotspot child, a new Hotspot built from it is added to
                        // InnerLogic, while the original stays in SubGraphic.
                        if(Comp.SubGraphic[j] is Hotspot)
                        {
                            Comp.InnerLogic.SubGraphic.Add(new Hotspot((Hotspot)Comp.SubGraphic[j]));
                        }
                    }

                    g.SubGraphic[i] = Comp;
                    // As in the VarRef case, the converted component's children are not walked.
                    continue;
                }

                // Any other item is walked recursively, which reaches legacy items nested at any
                // depth below containers that are not converted.
                UpdateStructure(g.SubGraphic[i]);
                continue;
            }
        }
    }
}
