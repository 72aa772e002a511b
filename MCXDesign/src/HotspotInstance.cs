/*
 * Holds a named value; the source component and hotspot names are not serialized.
 */
using System.Xml.Serialization;

namespace MCXDesign
{
    public class HotspotInstance
    {
        public string Name;
        public object Value;
        [XmlIgnore]
        public string SourceComponent;
        [XmlIgnore]
        public string SourceHotspot;

    }
}
