/*
 * Line item that also stores, by name, the component and hotspot at each end of the connection.
 */
using System.Windows.Forms;

namespace MCXDesign
{
    public class Connection : GraphicItem_Line
    {
        public string SourceComponent;
        public string DestinationComponent;
        public string SourceHotspot;
        public string DestinationHotspot;

    }
}
