/*
 * A component item that carries its own inner logic graph, an appearance mode and an auto-shape
 * image path. It adds those two values to the base item's editable properties, and any other
 * property name falls through to the base class. Drawing fills and outlines the item's box. It
 * then draws the sub-graphics moved to the box corner, clipped to the box and, except in Original
 * and Crop modes, scaled. The caller's Graphics state is restored at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace MCXDesign
{
    public class GraphicItem_Component : GraphicItem
    {
        public GraphicItem InnerLogic = new GraphicItem();

        public int Appearance = (int)TComponentAppearance.Automatic;
        public string AutoShapeImage = String.Empty;

        public override void Link(TProjectManager Project)
        {
            base.Link(Project);
            // Set after the base link, so the component replaces anything the base link stored
            // here with itself.
            LinkedComponent = this;
            // The inner logic graph is linked to the same project as the component.
            InnerLogic.Link(Project);

        }

        public override List<Hotspot> GetPropertyList()
        {
            List<Hotspot> ptmp = base.GetPropertyList();
            ptmp.Add(new Hotspot("AutoShapeImage", "image"));
            // The hint contains a semicolon, so Hotspot's two-argument constructor turns it into
            // an int field with this text as its enum text.
            ptmp.Add(new Hotspot("Appearance", "0=Manual;1=Auto"));
            return ptmp;
        }

        public override object GetPropertyValue(string PropName)
        {
            switch (PropName)
            {
                case "Appearance":
                    return Appearance;

                case "AutoShapeImage":
                    return AutoShapeImage;

                default:
                    return base.GetPropertyValue(PropName);
            }
        }

        public override void SetPropertyValue(string PropName, object Value)
        {
            switch (PropName)
            {
                case "Appearance":
                    // Value must be a boxed int here; any other type makes the cast throw.
                    Appearance = (int)Value;
                    break;

                case "AutoShapeImage":
                    AutoShapeImage = (string)Value;
                    break;

                default:
                    base.SetPropertyValue(PropName, Value);
                    break;
            }
        }

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            GraphicItem oThis = this;

            using Pen p = new Pen(Color.FromArgb(oThis.border_color), oThis.LineThickness);
            // A fill colour of zero is fully transparent as ARGB, and it skips the fill.
            if (oThis.fill_color != 0)
            {
                using SolidBrush b = new SolidBrush(Color.FromArgb(oThis.fill_color));
                picGraphics.FillRectangle(b, oThis.x, oThis.y, oThis.width, oThis.height);
            }

            if (oThis.LineThickness != 0)
            {
                
                // One pixel is taken off each size because DrawRectangle covers width+1 by
                // height+1 pixels.
                picGraphics.DrawRectangle(p, oThis.x, oThis.y, oThis.width - 1, oThis.height - 1);
            }

            // The saved state keeps the translate, clip and scale on this item; Restore puts the
            // caller's Graphics state back. (Save and an intersected clip stand for a container,
            // whose nested clips Mono's libgdiplus misplaces.)
            GraphicsState state = picGraphics.Save();

            GraphicItem TypeItem = oThis;

            // Picks the smaller of the width and height ratios so both sides scale by one factor;
            // e.g. ratios 2.0 and 1.5 give 1.5 for both sides.
            if (oThis.ResizeMode == (int)eResizeMode.AspectRatio)
            {
                double res = (double)oThis.width / (double)TypeItem.width;
                double res2 = (double)oThis.height / (double)TypeItem.height;

                if (res2 < res)
                {
                    res = res2;
                }

                oThis.width = (int)Math.Round(TypeItem.width * res);
                oThis.height = (int)Math.Round(TypeItem.height * res);

            }

            picGraphics.TranslateTransform(oThis.x, oThis.y);
            // From here on, coordinates are relative to the item's corner, and the clip keeps
            // sub-graphics inside the box.
            picGraphics.SetClip(new Rectangle(0, 0, oThis.width, oThis.height), CombineMode.Intersect);

            // Original and Crop keep a scale of 1, so content larger than the box is cut off by
            // the clip.
            if (oThis.ResizeMode != (int)eResizeMode.Original && oThis.ResizeMode != (int)eResizeMode.Crop)
            {
                picGraphics.ScaleTransform((float)oThis.width / (float)TypeItem.width, (float)oThis.height / (float)TypeItem.height);
            }

            if (TypeItem.SubGraphic != null)
            {
                // A hovered item that is not selected draws its children with show level 1 instead
                // of show_hs + 1.
                if (oThis == Editor.MouseOverItem && oThis != Editor.SelectedItem)
                {
                    DrawItemList(Editor, picGraphics, TypeItem.SubGraphic, 1, TypeItem);
                }
                else
                {
                    DrawItemList(Editor, picGraphics, TypeItem.SubGraphic, show_hs + 1, TypeItem);
                }
            }
            picGraphics.Restore(state);
        }



    }
}
