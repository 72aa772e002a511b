using System.Xml.Serialization;

namespace MCXDesign
{
    /// <summary>
    /// A vertex of a GraphicItem_Line at x, y; Line is the line it belongs to.
    /// </summary>
    public class LineBreak : GraphicItem
    {
        [XmlIgnore]
        public GraphicItem_Line Line;

        public LineBreak()
        {
        }

        public LineBreak(GraphicItem_Line line, int x, int y)
        {
            this.Line = line;
            this.x = x;
            this.y = y;
        }
    }
}
