/*
 * Defines a polyline item that starts at the item's x,y; its break points, in order, are the
 * corners and the end. ValidateLine runs before drawing and hit testing, so the list always holds
 * at least one break point and each break point refers back to this line. DrawItem draws segment
 * by segment and marks every vertex when the line or one of its break points is selected.
 * GetLinePoint finds the segment a position lies on, and SplitLine uses it to add a corner.
 * FontReference holds only a font ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    public class FontReference
    {
        public int FontID;
    }

    public class GraphicItem_Line : GraphicItem
    {
        public List<LineBreak> LineBreakpoints;
        
        /// <summary>
        /// End point implied by the box; e.g. x=10 and width=40 give X1=50.
        /// </summary>
        public int X1
        {
            get
            {
                return x + width;
            }
        }

        public int Y1
        {
            get
            {
                return y + height;
            }
        }

        private void ValidateLine()
        {
            // Guarantees one break point at (X1, Y1), so a new line is one straight segment from
            // x,y to the box's far corner.
            if (LineBreakpoints == null) LineBreakpoints = new List<LineBreak>();
            if (LineBreakpoints.Count < 1)
            {
                LineBreakpoints.Add(new LineBreak(this, this.X1, this.Y1));
            }
            // A loaded line's break points come back without their line.
            foreach (LineBreak lb in LineBreakpoints) lb.Line = this;
        }

        public override void DrawItem(MCXBlocksEditor Editor, Graphics picGraphics, int show_hs)
        {
            Boolean issel = Editor.SelectedItems.Contains(this);
            Brush brush = null;

            ValidateLine();

            // Selecting one of this line's break points counts as selecting the line, so its
            // handles show.
            if (Editor.SelectedItem is LineBreak)
            {
                if (((LineBreak)Editor.SelectedItem).Line == this)
                    issel = true;
            }


            Pen p;
            if (issel)
            {
                // A selected line is drawn at width 2 in the editor's selection colour, and a
                // brush is made for the handle squares.
                p = new Pen(Editor.SelectedItemPen.Color, 2);
                brush = new SolidBrush(Editor.SelectedItemPen.Color);
            }
            else
            {
                p = new Pen(Color.FromArgb(this.border_color), this.LineThickness);
            }

            int last_x = this.x;
            int last_y = this.y;

            if (issel)
            {
                // Square centred on the start point: the HotspotSize/2 offset puts 5 pixels on
                // each side at the default size of 10.
                picGraphics.FillRectangle(brush, last_x - Hotspot.HotspotSize / 2, last_y - Hotspot.HotspotSize / 2,
                                            Hotspot.HotspotSize, Hotspot.HotspotSize);

            }

            if (this.LineBreakpoints != null && this.LineBreakpoints.Count > 0)
            {

                for (int i = 0; i < LineBreakpoints.Count; i++)
                {

                    int x = this.LineBreakpoints[i].x;
                    int y = this.LineBreakpoints[i].y;
                    
                    picGraphics.DrawLine(p, last_x, last_y, x, y);
                    
                    if (issel)
                    {
                        picGraphics.FillRectangle(brush, x - Hotspot.HotspotSize / 2, y - Hotspot.HotspotSize / 2,
                                                    Hotspot.HotspotSize, Hotspot.HotspotSize);
                    }
                    // Each segment starts where the previous one ended.
                    last_x = x;
                    last_y = y;
                }

            }
            else
            {
                int x = this.X1;
                int y = this.Y1;

                if (issel)
                {
                    picGraphics.FillRectangle(brush, x - Hotspot.HotspotSize / 2, y - Hotspot.HotspotSize / 2,
                                                Hotspot.HotspotSize, Hotspot.HotspotSize);
                }

                picGraphics.DrawLine(p, last_x, last_y,
                                        x, y);
            }

            // Pen and brush are created conditionally above, so they are disposed by hand here.
            p.Dispose();
            if (brush != null) brush.Dispose();
        }

        /// <summary>
        /// A hit is any position that GetLinePoint places on a segment; the tolerance is described
        /// there.
        /// </summary>
        public override bool IsItemAtPos(int Xpos, int Ypos)
        {
            if (GetLinePoint(Xpos, Ypos) != null) return true;
            return false;
        }

        /// <summary>
        /// Walks the segments from x,y and returns the break point that ends the first segment
        /// passing within HotspotSize/2 of the position. For a sloped segment, the line's y at Xpos
        /// is interpolated; e.g. segment (0,0)-(100,50) at Xpos 40 gives Yline 20, so Ypos 15 to 25
        /// hits at the default size.
        /// </summary>
        public LineBreak GetLinePoint(int Xpos, int Ypos)
        {
            ValidateLine();

            int last_x = this.x;
            int last_y = this.y;

            if (this.LineBreakpoints != null && this.LineBreakpoints.Count > 0)
            {

                for (int i = 0; i < LineBreakpoints.Count; i++)
                {

                    int x = this.LineBreakpoints[i].x;
                    int y = this.LineBreakpoints[i].y;
                    // A vertical segment cannot be interpolated because dx is zero, so it is
                    // tested as a band around the segment instead.
                    if (Math.Abs(x - last_x) != 0)
                    {
                        if ((Xpos >= last_x && Xpos <= x) || (Xpos >= x && Xpos <= last_x))
                        {
                            double Yline = (((double)y - (double)last_y) / (double)(x - last_x)) * (Xpos - last_x) +
                                            last_y;
                            if (Ypos >= Yline - (Hotspot.HotspotSize / 2) && Ypos <= Yline + (Hotspot.HotspotSize / 2))
                                return this.LineBreakpoints[i];
                        }
                    }
                    else
                    {
                        // x equals last_x here, so this is a band of plus or minus HotspotSize/2
                        // around the vertical segment, checked for both up and down directions.
                        if (Xpos >= last_x - (Hotspot.HotspotSize / 2) && Xpos <= x + (Hotspot.HotspotSize / 2))
                        {
                            if ((Ypos >= last_y - (Hotspot.HotspotSize / 2) && Ypos <= y + (Hotspot.HotspotSize / 2)) ||
                                (Ypos >= y - (Hotspot.HotspotSize / 2) && Ypos <= last_y + (Hotspot.HotspotSize / 2)))
                                return this.LineBreakpoints[i];
                        }
                    }
                    last_x = x;
                    last_y = y;

                }

            }
            else
            {
                int x = this.X1;
                int y = this.Y1;

                if (Math.Abs(x - last_x) != 0)
                {
                    if ((Xpos >= last_x && Xpos <= x) || (Xpos >= x && Xpos <= last_x))
                    {
                        double Yline = (((double)y - (double)last_y) / (double)(x - last_x)) * (Xpos - last_x) +
                                        last_y;
                        if (Ypos >= Yline - (Hotspot.HotspotSize / 2) && Ypos <= Yline + (Hotspot.HotspotSize / 2))
                            return null;
                    }
                }
                else
                {
                    if (Xpos >= last_x - (Hotspot.HotspotSize / 2) && Xpos <= x + (Hotspot.HotspotSize / 2))
                    {
                        if ((Ypos >= last_y - (Hotspot.HotspotSize / 2) && Ypos <= y + (Hotspot.HotspotSize / 2)) ||
                            (Ypos >= y - (Hotspot.HotspotSize / 2) && Ypos <= last_y + (Hotspot.HotspotSize / 2)))
                            return null;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Inserts a break point at the position, before the break point that ends the hit segment,
        /// which turns that segment into two; e.g. start→B becomes start→P→B. A position off the
        /// line changes nothing.
        /// </summary>
        public void SplitLine(int Xpos, int Ypos)
        {
            GraphicItem item = GetLinePoint(Xpos, Ypos);
            if (item == null) return;

            // The returned break point is taken from LineBreakpoints itself, so IndexOf finds its
            // position.
            int index = LineBreakpoints.IndexOf((LineBreak)item);
            LineBreakpoints.Insert(index, new LineBreak(this, Xpos, Ypos));
        }

    }
}
