/*
 * Draws a variable-reference item: the base drawing first, then, only if a linked component
 * exists, the friendly description centred in the box. The text uses the border colour, with 30
 * pixels kept clear on the left and 10 on the right. Resource is not serialized.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace MCXDesign
{
    public class GraphicItem_VarRef : GraphicItem
    {
        [XmlIgnore]
        public object Resource;

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            base.DrawItem(Editor, picGraphics, show_hs);

            // Just to draw nothing in case link to library fails
            if (LinkedComponent == null)
            {
                return;
            }

            string drawtext = this.FriendlyDescription;

            using Pen p = new Pen(Color.FromArgb(this.border_color), this.LineThickness);
            Font font = this.Font;

            // e.g. width 200 leaves a 160-pixel text area starting at x+30.
            int MarginLeft = 30;
            int MarginRight = 10;

            using StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            using SolidBrush brush = new SolidBrush(p.Color);
            picGraphics.DrawString(drawtext, font, brush, new Rectangle(x + MarginLeft, y, width - (MarginLeft + MarginRight), height), format);
        }
    }
}
