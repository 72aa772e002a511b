/*
 * Describes a library reference in a project: a library file path, a version number and a UI-use
 * flag. The file path is editable as a property whose hint is a file filter built from the
 * project's library file extension. The loaded types list is kept out of XML serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MCXDesign
{
    public class GraphicItem_Library : GraphicItem
    {
        public int LibraryVersion = 1000000;
        public string LibraryFile;
        public bool UsedByUI = false;

        /// <summary>
        /// Not saved with the project, so after deserializing this list starts empty.
        /// </summary>
        [XmlIgnore]
        public List<GraphicItem> Types = new List<GraphicItem>();

        public override List<Hotspot> GetPropertyList()
        {
            List<Hotspot> ptmp = base.GetPropertyList();
            ptmp.Add(new Hotspot("LibraryFile", "Libraries|*" + TProjectManager.LibraryFileExt));

            return ptmp;            
        }

        public override object GetPropertyValue(string PropName)
        {
            switch (PropName)
            {
                case "LibraryFile":
                    return this.LibraryFile;
                default:
                    return base.GetPropertyValue(PropName);
            }
        }

        public override void SetPropertyValue(string PropName, object Value)
        {
            switch (PropName)
            {
                case "LibraryFile":
                    this.LibraryFile = (string)Value;
                    break;
                default:
                    base.SetPropertyValue(PropName, Value);
                    break;
            }
        }

    }
}
