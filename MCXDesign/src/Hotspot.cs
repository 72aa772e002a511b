/*
 * Defines a hotspot, a square item HotspotSize wide that is a connection point or a typed
 * property. It carries flags, a default, enum text, a range, a unit and decimals. The two-argument
 * constructor builds the hidden input descriptors returned by the property lists of several items,
 * and any hint containing a semicolon becomes an int with that enum text. Property get and set map
 * names to fields and normalise enum text, Link fills a zero default for known types, and
 * GetEnumIndex maps a value to its position in the enum text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MCXDesign
{
    public class Hotspot : GraphicItem
    {


        /// <summary>
        /// Static and shared by every hotspot; lines also use it for hit tolerance and handle size,
        /// so changing it affects them too.
        /// </summary>
        public static int HotspotSize = 10;

        public Hotspot()
        {
            this.width = HotspotSize;
            this.height = HotspotSize;
            ItemType = "Hotspot";
            Visible = true;
        }

        public Hotspot(string cName, string cType) : this()
        {
            Name = cName;
            DataType = cType;

            Input = true;
            Visible = false;
            // e.g. "0=Manual;1=Auto" gives DataType int with that string as EnumText.
            if (cType.IndexOf(";") >= 0)
            {
                DataType = "int";
                EnumText = cType;
            }
        }

        public Hotspot(Hotspot h) : base(h)
        {
            DataType = h.DataType;
            Default = h.Default;
            Optional = h.Optional;
            Visible = h.Visible;
            Input = h.Input;
            Output = h.Output;
            Instance = h.Instance;
            EnumText = h.EnumText;
            MinVal = h.MinVal;
            MaxVal = h.MaxVal;
            Unit = h.Unit;
            Decimals = h.Decimals;
        }

        [XmlIgnore]
        public int HotspotX
        {
            get
            {
                // The getter and setter convert between the corner and the centre of the square;
                // e.g. x=100 gives HotspotX 105, and setting HotspotX to 105 puts x back at 100.
                return x + HotspotSize / 2;
            }
            set
            {
                x = value - HotspotSize / 2;
            }
        }

        [XmlIgnore]
        public int HotspotY
        {
            get
            {
                return y + HotspotSize / 2;
            }
            set
            {
                y = value - HotspotSize / 2;
            }
        }
        public string DataType;
        public object Default;
        public bool Optional;
        public bool Visible;
        public bool Input;
        public bool Output;
        public bool Instance;
        public string EnumText;
        public double MinVal;
        public double MaxVal;
        public string Unit;
        public int Decimals;


        public override List<Hotspot> GetPropertyList()
        {
            List<Hotspot> list = base.GetPropertyList();

            list.Add(new Hotspot("DataType", "string"));
            list.Add(new Hotspot("Input", "bool"));
            list.Add(new Hotspot("Output", "bool"));
            list.Add(new Hotspot("Instance", "bool"));
            list.Add(new Hotspot("Enum", "string"));
            list.Add(new Hotspot("Default", "string"));

            return list;
        }
        public override object GetPropertyValue(string PropName)
        {
            switch (PropName)
            {
                case "DataType":
                    // A null data type or default reads as an empty string, so editors always
                    // receive text for these.
                    if (DataType == null)
                        return "";
                    return this.DataType;

                case "Input":
                    return this.Input;

                case "Output":
                    return this.Output;

                case "Instance":
                    return this.Instance;

                case "Description":
                    return this.Description;

                case "Enum":
                    return this.EnumText;

                case "Default":
                    if (this.Default == null)
                        return "";
                    return this.Default.ToString();
            }

            return base.GetPropertyValue(PropName);
        }

        public override void SetPropertyValue(string PropName, object Value)
        {
            switch (PropName)
            {
                case "DataType":
                    this.DataType = (string)Value;
                    break;

                case "Input":
                    this.Input = (bool) Value;
                    break;

                case "Output":
                    this.Output = (bool)Value;
                    break;

                case "Instance":
                    this.Instance = (bool)Value;
                    break;

                case "Description":
                    this.Description = (string)Value;
                    break;

                case "Enum":
                    this.EnumText = (string)Value;
                    // Normalises entered text to value=label;value=label; e.g. "0:Off, 1:On"
                    // becomes "0=Off; 1=On" and then "0=Off;1=On".
                    this.EnumText = this.EnumText.Replace(":", "=").Replace(",", ";").Replace("; ", ";");

                    break;

                case "Default":
                    // Value must be a string or null here, or the cast throws; an empty string
                    // clears the default, which Link later refills for numeric and bool types.
                    if ((string)Value == "")
                    {
                        this.Default = null;
                        return;
                    }
                    this.Default = Value;
                    break;
               
                default:
                    base.SetPropertyValue(PropName, Value);
                    break;
            }
        }

        public override void Link(TProjectManager Project)
        {
            base.Link(Project);

            if (this.DataType == null)
                return;

            if (this.Default == null)
            {
                // Only a missing default is filled: false for bool, 0 for the integer types and
                // 0.0 for double or float; other types stay null.
                if (DataType == "bool") Default = false;
                if (DataType == "int" || DataType == "long" || DataType == "short" || DataType == "byte" || DataType == "word" || DataType == "dword") Default = 0;
                if (DataType == "double" || DataType == "float") Default = 0.0;
            }

            if (DataType == "int" && EnumText != null)
            {
                // Enum text loaded from a file gets the same normalisation as text set through
                // SetPropertyValue.
                EnumText = EnumText.Replace(":", "=").Replace(",", ";").Replace("; ", ";");
            }
        }

        /// <summary>
        /// Returns the position of the entry that starts with "value="; e.g. "0=Off;5=On" with 5
        /// gives 1. If the first entry has no '=', the list is plain labels and the value is its
        /// own index. No match gives 0, and EnumText must not be null.
        /// </summary>
        public int GetEnumIndex(int iValue)
        {
            string prefix = iValue.ToString() + "=";

            string[] strs = EnumText.Split(';');

            if (strs.Length > 0)
            {
                if (strs[0].IndexOf("=") < 0)
                    return iValue;
            }

            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i].StartsWith(prefix))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns sValue only when it exactly equals one of the semicolon-separated entries,
        /// otherwise an empty string; e.g. "On" in "Off;On" gives "On".
        /// </summary>
        public string GetEnumString(string sValue, string lstEnum)
        {
            foreach (string s in lstEnum.Split(';'))
            {
                if (s == sValue) return sValue;
            }

            return string.Empty;
        }

    }
}
