/*
 * Sizes a graphic item from its hotspots and rebuilds its whole SubGraphic list. AutoShape gathers
 * the hotspots already drawn on the item and those in its InnerLogic, then hands both lists to
 * CreateGraphicItemFromHotspotList. That method first measures the inner inputs and outputs to fix
 * the item's width and height, optionally enlarged by a component image. It then clears SubGraphic
 * and re-adds framing rectangles, a title, images, a description and marker for each placed
 * hotspot, and the hotspot objects themselves. Screen items also get four corner inputs and four
 * direction outputs, reused by name when they already exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;

namespace MCXDesign
{
    /// <summary>
    /// Stateless static helpers; every result is written into the GraphicItem passed in, mainly its
    /// size and its SubGraphic list.
    /// </summary>
    class Reshape
    {
        
        /// <summary>
        /// Resizes item and replaces its SubGraphic. hsInnerList sets row order (ascending y) and
        /// the row counts used for sizing. hsList supplies the Hotspot objects that are actually
        /// re-added, matched to inner entries by Name. An hsList hotspot whose name matches no
        /// inner hotspot is not re-added; for Screen items the KEY_* names are the exception.
        /// Inputs go in a left column and outputs in a right column below the header band.
        /// </summary>
        public static void CreateGraphicItemFromHotspotList(GraphicItem item, List<Hotspot> hsList, List<Hotspot> hsInnerList)
        {
            // Running counts of input and output rows actually placed. They advance only for
            // visible, matched hotspots, so placed rows pack downward from the first row.
            int currInput = 0;
            int currOutput = 0;

            // Used first as the 1-based row number and then overwritten with the description
            // text's y, one pixel above the marker.
            int curr_hs_y = 0;
            int curr_hs_x = 0;

            // Top-left corner of the 11x11 hotspot marker image for the current row.
            int visible_rect_y = 0;
            int visible_rect_x = 0;

            // Height reserved for the header band above the first row; the divider strips sit at y
            // 28–30 inside it.
            int font_spacing = 35;

            int margin_v_output = 0;
            int max_rows = 0;

            int margin_v = 0;

            // Vertical pitch of one input or output row, in pixels.
            int line_h = 16;

            // Create hotspots
            //initial pass figure out margins
            int graph_color = Color.Red.ToArgb();

            // Counts of inner inputs and outputs, including hidden and unmatched ones; they drive
            // the item height and the centring margins.
            int max_input = 0;
            int max_output = 0;

            int max_w_header = 0;

            // Receives the combined width of the widest input description, the widest output
            // description and a 10px gap.
            int max_h_prop = 0;

            string full_image_path = string.Empty;
            GraphicItem_Component component_item = null;
            Image img = null;

            int image_h = 0;
            int image_w = 0;

            // desc_i and desc_o keep the widest input and output description widths; desc_w is the
            // width of the current one.
            int desc_w = 0;
            int desc_i = 0;
            int desc_o = 0;

            // Deferred LINQ query: it is enumerated twice, for measuring and for placement, and
            // re-sorted each time. OrderBy is stable, so hotspots with equal y keep their list
            // order.
            var sortedInner =
                   from mhs in hsInnerList
                   orderby mhs.y ascending
                   select mhs;

            // The measuring pass counts every inner input and output, including ones that are
            // hidden or have no match in hsList. Those still reserve a row, so margin_v and
            // margin_v_output can leave blank space.
            using Font descFont = new Font("Verdana", 8, FontStyle.Regular);
            // A hotspot flagged as both Input and Output is counted only as an input, because the
            // output test sits in the else branch. The placement loop uses the same precedence.
            foreach (Hotspot mhs in sortedInner)
            {
                desc_w = 0;

                if (mhs.Input)
                {
                    max_input++;
                    desc_w = item.GetTextWidthForFont(mhs.FriendlyDescription, descFont);

                    if (desc_w > desc_i)
                    {
                        desc_i = desc_w;
                    }
                }
                else
                {
                    if (mhs.Output)
                    {
                        desc_w = item.GetTextWidthForFont(mhs.FriendlyDescription, descFont);

                        if (desc_w > desc_o)
                        {
                            desc_o = desc_w;
                        }

                        max_output++;
                    }
                }

            }

            // Example: widest input text 80px and widest output text 60px give 150, which leaves
            // room for both columns side by side.
            max_h_prop = desc_i + desc_o + 10;
            
            // Calculates header width
            using Font headerFont = new Font("Verdana", 10, FontStyle.Bold);
            // The title is measured with the same text and bold 10pt font that the title element
            // later uses, so the item is at least as wide as its header.
            max_w_header = item.GetTextWidthForFont(GetFriendlyDescription(item.Name, item.Description), headerFont);

            // These three types get a 16px icon at the header's right end, so the header needs
            // that much extra width.
            if ((item.ItemType == "Component") || (item.ItemType == "Box") || (item.ItemType == "Screen"))
            {
                // Includes Icons
                max_w_header += 16;
            }


            // The taller column sets the body height.
            max_rows = max_input;
            if (max_output > max_rows)
            {
                max_rows = max_output;
            }
            
            // Creates Main Image
            item.fill_color = Color.White.ToArgb();

            // Example: columns 150, header 120, two inputs and three outputs give width
            // max(150,120)+20 = 170 and height 35 + 16*3 + 5 = 88.
            item.width = Math.Max(max_h_prop, max_w_header) + 20;
            item.height = font_spacing + (line_h * max_rows) + 5;

            item.border_color = 0;

            bool load_image = false;

            // Only component items can carry a main image. For a Screen, AutoShapeImage is
            // overwritten with the fixed UI image before the path is resolved.
            if (item is GraphicItem_Component)
            {
                component_item = (GraphicItem_Component)item;

                if (item.ItemType == "Screen")
                {
                    component_item.AutoShapeImage = "$(SysPath)\\Images\\imgUI.png";
                }

                if ((component_item.AutoShapeImage != null) && (component_item.AutoShapeImage != string.Empty))
                {
                    // Finds Image Relative to Component XML
                    if (item.ItemType == "Screen")
                    {
                        // Screen images resolve against the application binary path by replacing
                        // the $(SysPath)\ prefix. Other images resolve relative to the folder of
                        // the last opened project file.
                        full_image_path = component_item.AutoShapeImage.Replace("$(SysPath)\\", Program.AppBinPath);
                    }
                    else
                    {
                        full_image_path = Path.GetDirectoryName(Program.GlobalConfig.LastPrj) + "\\" + component_item.AutoShapeImage;
                    }

                    // If the file is absent, no image is loaded and load_image stays false, so the
                    // size computed above is kept.
                    if (File.Exists(full_image_path))
                    {
                        // Backslashes are converted to the platform separator before loading.
                        img = Image.FromFile(full_image_path.Replace('\\', Path.DirectorySeparatorChar));

                        image_h = img.Height;
                        image_w = img.Width;

                        load_image = true;
                    }
                }
            }

            if (load_image)
            {
                // The image sits below the header with 10px to spare, and its width goes between
                // the two description columns. Example: a 64x48 image with the numbers above gives
                // height max(88, 48+10+35) = 93 and width max(150+64, 120)+20 = 234.
                item.height = Math.Max(item.height, image_h + 10 + font_spacing);
                item.width = Math.Max(max_h_prop + image_w, max_w_header) + 20;
            }

            // Vertically centres each column in the area below the header, using integer division.
            // Example: height 88 with 2 inputs gives (88-35-32)/2 = 10; with 3 outputs,
            // (88-35-48)/2 = 2.
            margin_v = (item.height - font_spacing - (max_input * line_h))/2;
            
            margin_v_output = (item.height - font_spacing - (max_output * line_h))/2;

            item.BackgroundImage = string.Empty;

            // Every existing child, hotspots included, is dropped here. Hotspots survive only
            // because hsList still holds them, so AutoShape must collect them before this call.
            item.SubGraphic.Clear();

            // Sets Background   
            {
                // Rect_1 to Rect_3 are nested frames inset by 1, 4 and 5 pixels. Rect_4 to Rect_6
                // are three 2px strips at y 28, 29 and 30 that form the header divider. All of
                // them fix their size from the final item width and height, so sizing must be
                // finished first.
                GraphicItem rect = new GraphicItem();
                rect.ItemType = "Rectangle";
                rect.Name = "Rect_1";
                rect.x = 1;
                rect.y = 1;
                rect.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                rect.fill_color = Color.Gainsboro.ToArgb();
                rect.border_color = Color.Gainsboro.ToArgb();

                rect.TextAlignment = 5;

                rect.width = item.width - 2;
                rect.height = item.height - 2;
                rect.LineThickness = 1;
                rect.FontName = "Verdana";
                rect.FontSize = 10;
                rect.FontBold = true;
                
                item.SubGraphic.Add(rect);

                rect = new GraphicItem();
                rect.ItemType = "Rectangle";
                rect.Name = "Rect_2";
                rect.x = 4;
                rect.y = 4;
                rect.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                rect.fill_color = Color.White.ToArgb();
                rect.border_color = Color.Gray.ToArgb();

                rect.TextAlignment = 5;

                rect.width = item.width - 8;
                rect.height = item.height - 8;
                rect.LineThickness = 1;
                rect.FontName = "Verdana";
                rect.FontSize = 10;
                rect.FontBold = true;

                item.SubGraphic.Add(rect);
                
                rect = new GraphicItem();
                rect.ItemType = "Rectangle";
                rect.Name = "Rect_3";
                rect.x = 5;
                rect.y = 5;
                rect.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                rect.fill_color = Color.White.ToArgb();
                rect.border_color = Color.DarkGray.ToArgb();

                rect.TextAlignment = 5;

                rect.width = item.width - 10;
                rect.height = item.height - 10;
                rect.LineThickness = 1;
                rect.FontName = "Verdana";
                rect.FontSize = 10;
                rect.FontBold = true;

                item.SubGraphic.Add(rect);

                rect = new GraphicItem();
                rect.ItemType = "Rectangle";
                rect.Name = "Rect_4";
                rect.x = 6;
                rect.y = 28;
                rect.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                rect.fill_color = Color.White.ToArgb();
                rect.border_color = Color.DarkGray.ToArgb();

                rect.TextAlignment = 5;
                
                rect.width = item.width - 12;
                rect.height = 2;
                rect.LineThickness = 1;
                rect.FontName = "Verdana";
                rect.FontSize = 10;
                rect.FontBold = true;

                item.SubGraphic.Add(rect);
                
                rect = new GraphicItem();
                rect.ItemType = "Rectangle";
                rect.Name = "Rect_5";
                rect.x = 6;
                rect.y = 29;
                rect.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                rect.fill_color = Color.White.ToArgb();
                rect.border_color = Color.Gray.ToArgb();

                rect.TextAlignment = 5;
                
                rect.width = item.width - 12;
                rect.height = 2;
                rect.LineThickness = 1;
                rect.FontName = "Verdana";
                rect.FontSize = 10;
                rect.FontBold = true;

                item.SubGraphic.Add(rect);

                rect = new GraphicItem();
                rect.ItemType = "Rectangle";
                rect.Name = "Rect_6";
                rect.x = 6;
                rect.y = 30;
                rect.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                rect.fill_color = Color.White.ToArgb();
                rect.border_color = Color.Gainsboro.ToArgb();

                rect.TextAlignment = 5;

                rect.width = item.width - 12;
                rect.height = 2;
                rect.LineThickness = 1;
                rect.FontName = "Verdana";
                rect.FontSize = 10;
                rect.FontBold = true;

                item.SubGraphic.Add(rect);
            }
            
            // Sets Title   
            {
                // The title has a fixed 150x20 box and does not use the measured header width.
                GraphicItem text = new GraphicItem();
                text.ItemType = "Text";
                text.Name = "Text_AppName";
                text.Text = GetFriendlyDescription(item.Name, item.Description);
                text.x = 5;
                text.y = 8;
                text.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                text.fill_color = Color.White.ToArgb();
                text.border_color = Color.Black.ToArgb();

                text.TextAlignment = 5;
                
                text.width = 150;
                text.height = 20;
                text.LineThickness = 0;
                text.FontName = "Verdana";
                text.FontSize = 10;
                text.FontBold = true;

                item.SubGraphic.Add(text);
            }

            if (load_image)
            {
                // BackgroundImage keeps the unresolved AutoShapeImage string, while CurrentImage
                // holds the Image already loaded from the resolved path.
                GraphicItem graph_img = new GraphicItem();

                graph_img.ItemType = "Image";
                graph_img.Name = "MainImage";

                graph_img.width = image_w;
                graph_img.height = image_h;
                graph_img.LineThickness = 1;

                graph_img.BackgroundImage = component_item.AutoShapeImage;
                graph_img.CurrentImage = img;

                graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                graph_img.fill_color = 0;
                graph_img.border_color = Color.Black.ToArgb();

                // Centres the image in the gap between the two description columns. Example: width
                // 234, image 64x48, desc_i 80, desc_o 60 give x = 80 + (234-64-80-60)/2 = 95.
                // Height 93 gives y = ((93-35-10-48)/2)+35 = 35.
                graph_img.x = desc_i + ((item.width - graph_img.width - desc_i - desc_o) / 2);
                graph_img.y = ((item.height - font_spacing - 10 - graph_img.height)/2)+font_spacing;

                item.SubGraphic.Add(graph_img);
            }

            {
                // Adds the type icon in the header's top-right corner, in the space the +16
                // reserved. The file is named only in BackgroundImage, and CurrentImage gets a
                // blank 64x64 bitmap. The width and height come from image_w and image_h, which
                // are 0 when no main image was loaded.
                if (item.ItemType == "Component")
                {
                    GraphicItem graph_img = new GraphicItem();

                    graph_img.ItemType = "Image";
                    graph_img.Name = "IconImage";

                    graph_img.width = image_w;
                    graph_img.height = image_h;
                    graph_img.LineThickness = 1;

                    graph_img.BackgroundImage = "$(SysPath)\\Images\\imgComponent.png";
                    graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                    graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                    graph_img.fill_color = 0;
                    graph_img.border_color = Color.Black.ToArgb();

                    graph_img.x = item.width - 24;
                    graph_img.y = 9;

                    item.SubGraphic.Add(graph_img);
                }
                else
                {
                    if (item.ItemType == "Box")
                    {
                        GraphicItem graph_img = new GraphicItem();

                        graph_img.ItemType = "Image";
                        graph_img.Name = "IconImage";

                        graph_img.width = image_w;
                        graph_img.height = image_h;
                        graph_img.LineThickness = 1;

                        graph_img.BackgroundImage = "$(SysPath)\\Images\\imgBox.png";
                        graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                        graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                        graph_img.fill_color = 0;
                        graph_img.border_color = Color.Black.ToArgb();

                        graph_img.x = item.width - 24;
                        graph_img.y = 9;

                        item.SubGraphic.Add(graph_img);
                    }
                    else
                    {
                        if (item.ItemType == "Screen")
                        {
                            GraphicItem graph_img = new GraphicItem();

                            graph_img.ItemType = "Image";
                            graph_img.Name = "IconImage";

                            graph_img.width = image_w;
                            graph_img.height = image_h;
                            graph_img.LineThickness = 1;

                            graph_img.BackgroundImage = "$(SysPath)\\Images\\imgScreen.png";
                            graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                            graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                            graph_img.fill_color = 0;
                            graph_img.border_color = Color.Black.ToArgb();

                            // The Screen icon sits 3px further left than the Component and Box
                            // icons.
                            graph_img.x = item.width - 27;
                            graph_img.y = 9;

                            item.SubGraphic.Add(graph_img);
                        }
                    }
                }
            }

            // Placement pass, in the same y order as the measuring pass.
            foreach (Hotspot mhs in sortedInner)
            {
                GraphicItem txtdesc = new GraphicItem();
                GraphicItem hs_graph_img = new GraphicItem();

                // FindIndex returns the first hotspot with that name, so if names repeat in
                // hsList, only the first is placed.
                int isTextAt = hsList.FindIndex(currhs => currhs.Name == mhs.Name);
                if (isTextAt >= 0)
                {
                    Hotspot ownHs = hsList[isTextAt];

                    // Hidden hotspots, and hotspots that are neither input nor output, are skipped
                    // without advancing a counter and without being re-added to SubGraphic.
                    if (ownHs.Visible)
                    {
                        if ((ownHs.Input) || (ownHs.Output))
                        {
                            int hs_graph_img_align = 0;

                            // Inputs get a marker flush with the left edge (x 0) and text starting
                            // at x 12. Example: margin_v 10 puts the first input marker at y 35+10
                            // = 45 and the second at 61, with the text one pixel higher.
                            if (ownHs.Input)
                            {
                                currInput++;
                                curr_hs_y = currInput;

                                visible_rect_x = 0;
                                visible_rect_y = font_spacing + margin_v + ((curr_hs_y - 1) * line_h);

                                curr_hs_x = 12;
                                curr_hs_y = visible_rect_y - 1;

                                hs_graph_img.x = visible_rect_x;
                                hs_graph_img.y = visible_rect_y; // Center Y on Description
                                hs_graph_img_align = 0;
                            }
                            else
                            {
                                if (ownHs.Output)
                                {
                                    currOutput++;
                                    curr_hs_y = currOutput;


                                    // Outputs get a marker flush with the right edge, since 11 is
                                    // the marker width. The text box also starts at x 12 and spans
                                    // width-24, and a different TextAlignment value is set for
                                    // this side.
                                    visible_rect_x = item.width - 11;
                                    visible_rect_y = font_spacing + margin_v_output + ((curr_hs_y - 1) * line_h);

                                    // Create Description
                                    curr_hs_x = 12;
                                    curr_hs_y = visible_rect_y - 1;

                                    hs_graph_img.x = visible_rect_x;
                                    hs_graph_img.y = visible_rect_y; // Center Y on Description
                                    hs_graph_img_align = 6;
                                }
                            }

                            // Moves the connection point to the marker's top-left plus half of
                            // Hotspot.HotspotSize. This changes the hsList object itself, which is
                            // the same instance re-added below.
                            ownHs.HotspotX = hs_graph_img.x + (Hotspot.HotspotSize / 2);
                            ownHs.HotspotY = hs_graph_img.y + (Hotspot.HotspotSize / 2);

                            txtdesc.ItemType = "Text";
                            txtdesc.Name = "Text_" + ownHs.Name;
                            txtdesc.Text = ownHs.FriendlyDescription;

                            txtdesc.x = curr_hs_x;
                            txtdesc.y = curr_hs_y;

                            // Descriptions longer than the box are cropped, not resized.
                            txtdesc.ResizeMode = (int)eResizeMode.Crop;
                            txtdesc.fill_color = 0;
                            txtdesc.border_color = Color.Black.ToArgb();

                            txtdesc.width = item.width - 24;
                            txtdesc.height = 12;
                            txtdesc.LineThickness = 0;
                            txtdesc.FontName = "Verdana";
                            txtdesc.FontSize = 8;
                            txtdesc.FontBold = false;

                            txtdesc.TextAlignment = hs_graph_img_align;

                            hs_graph_img.ItemType = "Image";
                            hs_graph_img.Name = "Image_" + ownHs.Name;
                            hs_graph_img.width = 11;
                            hs_graph_img.height = 11;
                            hs_graph_img.LineThickness = 1;
                            hs_graph_img.BackgroundImage = "$(SysPath)\\Images\\imgGraphHS.png";
                            hs_graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                            hs_graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                            hs_graph_img.fill_color = graph_color;
                            hs_graph_img.border_color = Color.Black.ToArgb();

                            // For each hotspot, the description, the marker and then the hotspot
                            // are appended in that order.
                            item.SubGraphic.Add(txtdesc);
                            item.SubGraphic.Add(hs_graph_img);

                            // Finally Adds the Hotspot
                            item.SubGraphic.Add(ownHs);
                        }
                    }
                }
            }

            // Screens get extra fixed hotspots that are not listed in the inner logic: four corner
            // inputs and four direction outputs.
            if (item.ItemType == "Screen")
            {
                Hotspot hs_up, hs_down, hs_left, hs_right;

                int isHsUp, isHsDown, isHsLeft, isHsRight;

                GraphicItem hs_graph_img;

                // Adds Inputs on Corners
                for (int corner = 1; corner <= 4; corner++)
                {
                    // A new Hotspot is allocated on every pass but replaced below when one with
                    // the same name already exists in hsList.
                    Hotspot hs_input = new Hotspot();

                    int posx_hs = 0;
                    int posy_hs = 0;

                    // Corners are 1 top-left, 2 top-right, 3 bottom-left and 4 bottom-right, each
                    // 5 or 6 pixels in from the edges. Example: width 234 puts corner 2 at x 228.
                    switch (corner)
                    {
                        case 1:
                            posx_hs = 5;
                            posy_hs = 5;
                            break;
                        case 2:
                            posx_hs = item.width - 6;
                            posy_hs = 5;
                            break;
                        case 3:
                            posx_hs = 5;
                            posy_hs = item.height - 6;
                            break;
                        case 4:
                            posx_hs = item.width - 6;
                            posy_hs = item.height - 6;
                            break;
                    }

                    // The 11px marker starts 5px up and left of the hotspot point, which centres
                    // it: x 228 gives a marker spanning 223 to 233.
                    int posx_gr = posx_hs - 5;
                    int posy_gr = posy_hs - 5;

                    // A KEY_INPUT_n hotspot already in hsList is reused with its stored HotspotX
                    // and HotspotY. Only a newly created one gets the corner coordinates, so
                    // existing ones do not follow a size change.
                    int isInputAt = hsList.FindIndex(currhs => currhs.Name == "KEY_INPUT_" + corner.ToString());
                    if (isInputAt < 0)
                    {
                        hs_input.Name = "KEY_INPUT_" + corner.ToString();
                        hs_input.Input = true;
                        hs_input.Output = false;
                        hs_input.Instance = false;
                        hs_input.Visible = true;

                        hs_input.HotspotX = posx_hs;
                        hs_input.HotspotY = posy_hs;
                    }
                    else
                    {
                        hs_input = hsList[isInputAt];
                    }

                    hs_graph_img = new GraphicItem();

                    hs_graph_img.ItemType = "Image";
                    hs_graph_img.Name = "Image_" + hs_input.Name;

                    hs_graph_img.x = posx_gr;
                    hs_graph_img.y = posy_gr;

                    hs_graph_img.width = 11;
                    hs_graph_img.height = 11;
                    hs_graph_img.LineThickness = 1;

                    hs_graph_img.BackgroundImage = "$(SysPath)\\Images\\imgGraphHS.png";
                    hs_graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                    hs_graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                    hs_graph_img.fill_color = graph_color;
                    hs_graph_img.border_color = Color.Black.ToArgb();

                    // A hotspot without a parent gets a fresh, otherwise empty GraphicItem of type
                    // Screen as its parent, not item itself.
                    if (hs_input.Parent == null)
                    {
                        GraphicItem pitem = new GraphicItem();
                        pitem.ItemType = "Screen";

                        hs_input.Parent = pitem;
                    }

                    item.SubGraphic.Add(hs_graph_img);
                    // The marker and the hotspot are added after all row hotspots, so they follow
                    // them in SubGraphic.
                    item.SubGraphic.Add(hs_input);
                }

                // Adds Pad on Middle
                // 1st Up
                hs_up = new Hotspot();
                // KEY_UP is an output at the top centre. As with the corners, an existing one
                // keeps its stored position and only a new one is placed at (width/2, 5).
                isHsUp = hsList.FindIndex(currhs => currhs.Name == "KEY_UP");
                if (isHsUp < 0)
                {
                    hs_up.Name = "KEY_UP"; 
                    hs_up.Input = false;
                    hs_up.Output = true;
                    hs_up.Instance = false;
                    hs_up.Visible = true;

                    hs_up.HotspotX = item.width / 2;
                    hs_up.HotspotY = 5;
                }
                else
                {
                    hs_up = hsList[isHsUp];
                }

                hs_graph_img = new GraphicItem();

                hs_graph_img.ItemType = "Image";
                hs_graph_img.Name = "Image_" + hs_up.Name;

                // The marker is centred horizontally on width/2 and touches the top edge.
                hs_graph_img.x = (item.width / 2) - 5;
                hs_graph_img.y = 0;

                hs_graph_img.width = 11;
                hs_graph_img.height = 11;
                hs_graph_img.LineThickness = 1;

                hs_graph_img.BackgroundImage = "$(SysPath)\\Images\\imgGraphUp.png";
                hs_graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                hs_graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                hs_graph_img.fill_color = graph_color;
                hs_graph_img.border_color = Color.Black.ToArgb();

                if (hs_up.Parent == null)
                {
                    GraphicItem pitem = new GraphicItem();
                    pitem.ItemType = "Screen";

                    hs_up.Parent = pitem;
                }

                item.SubGraphic.Add(hs_graph_img);
                item.SubGraphic.Add(hs_up);

                // 2st Down
                hs_down = new Hotspot();
                // KEY_DOWN mirrors KEY_UP at the bottom. Its point is at height-6 and its marker
                // occupies the last 11 pixel rows.
                isHsDown = hsList.FindIndex(currhs => currhs.Name == "KEY_DOWN");
                if (isHsDown < 0)
                {
                    hs_down.Name = "KEY_DOWN";
                    hs_down.Input = false;
                    hs_down.Output = true;
                    hs_down.Instance = false;
                    hs_down.Visible = true;

                    hs_down.HotspotX = (item.width / 2);
                    hs_down.HotspotY = item.height - 6;
                }
                else
                {
                    hs_down = hsList[isHsDown];
                }

                hs_graph_img = new GraphicItem();

                hs_graph_img.ItemType = "Image";
                hs_graph_img.Name = "Image_" + hs_down.Name;

                hs_graph_img.x = (item.width/2) - 5;
                hs_graph_img.y = item.height - 11;

                hs_graph_img.width = 11;
                hs_graph_img.height = 11;
                hs_graph_img.LineThickness = 1;

                hs_graph_img.BackgroundImage = "$(SysPath)\\Images\\imgGraphDown.png";
                hs_graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                hs_graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                hs_graph_img.fill_color = graph_color;
                hs_graph_img.border_color = Color.Black.ToArgb();

                if (hs_down.Parent == null)
                {
                    GraphicItem pitem = new GraphicItem();
                    pitem.ItemType = "Screen";

                    hs_down.Parent = pitem;
                }

                item.SubGraphic.Add(hs_graph_img);
                item.SubGraphic.Add(hs_down);

                // 3st Left
                hs_left = new Hotspot();
                // KEY_LEFT sits on the left edge. Its marker top is at height/2 and its point at
                // height/2+6, so both sit just below the vertical centre.
                isHsLeft = hsList.FindIndex(currhs => currhs.Name == "KEY_LEFT");
                if (isHsLeft < 0)
                {
                    hs_left.Name = "KEY_LEFT";
                    hs_left.Input = false;
                    hs_left.Output = true;
                    hs_left.Instance = false;
                    hs_left.Visible = true;

                    hs_left.HotspotX = 5;
                    hs_left.HotspotY = (item.height / 2) + 6;
                }
                else
                {
                    hs_left = hsList[isHsLeft];
                }

                hs_graph_img = new GraphicItem();

                hs_graph_img.ItemType = "Image";
                hs_graph_img.Name = "Image_" + hs_left.Name;

                hs_graph_img.x = 0;
                hs_graph_img.y = item.height / 2;

                hs_graph_img.width = 11;
                hs_graph_img.height = 11;
                hs_graph_img.LineThickness = 1;

                hs_graph_img.BackgroundImage = "$(SysPath)\\Images\\imgGraphLeft.png";
                hs_graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                hs_graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                hs_graph_img.fill_color = graph_color;
                hs_graph_img.border_color = Color.Black.ToArgb();

                if (hs_left.Parent == null)
                {
                    GraphicItem pitem = new GraphicItem();
                    pitem.ItemType = "Screen";

                    hs_left.Parent = pitem;
                }

                item.SubGraphic.Add(hs_graph_img);
                item.SubGraphic.Add(hs_left);

                // 4st Right
                hs_right = new Hotspot();
                // KEY_RIGHT mirrors KEY_LEFT on the right edge, with its marker flush against it
                // at width-11.
                isHsRight = hsList.FindIndex(currhs => currhs.Name == "KEY_RIGHT");
                if (isHsRight < 0)
                {
                    hs_right.Name = "KEY_RIGHT";
                    hs_right.Input = false;
                    hs_right.Output = true;
                    hs_right.Instance = false;
                    hs_right.Visible = true;

                    hs_right.HotspotX = item.width - 6;
                    hs_right.HotspotY = (item.height / 2) + 6;
                }
                else
                {
                    hs_right = hsList[isHsRight];
                }

                hs_graph_img = new GraphicItem();

                hs_graph_img.ItemType = "Image";
                hs_graph_img.Name = "Image_" + hs_right.Name;

                hs_graph_img.x = item.width - 11;
                hs_graph_img.y = item.height / 2;

                hs_graph_img.width = 11;
                hs_graph_img.height = 11;
                hs_graph_img.LineThickness = 1;

                hs_graph_img.BackgroundImage = "$(SysPath)\\Images\\imgGraphRight.png";
                hs_graph_img.CurrentImage = new System.Drawing.Bitmap(64, 64);

                hs_graph_img.ResizeMode = GraphicItem.RESIZE_MODE_NONE;
                hs_graph_img.fill_color = graph_color;
                hs_graph_img.border_color = Color.Black.ToArgb();

                if (hs_right.Parent == null)
                {
                    GraphicItem pitem = new GraphicItem();
                    pitem.ItemType = "Screen";

                    hs_right.Parent = pitem;
                }

                item.SubGraphic.Add(hs_graph_img);
                item.SubGraphic.Add(hs_right);
            }
        }
        

        /// <summary>
        /// Chooses display text: a non-empty description wins, otherwise the name with underscores
        /// turned into spaces, otherwise "NONAME". Example: no description and the name MAIN_MENU
        /// give "MAIN MENU". Null and empty are treated alike.
        /// </summary>
        private static string GetFriendlyDescription(string name, string desc)
        {
            string retval = "NONAME";

            if ((desc != null) && (desc != string.Empty))
            {
                retval = desc;
            } else if ((name != null) && (name != string.Empty))
            {
                retval = name;
                retval = retval.Replace("_", " ");
            }

            return retval;
        }

        /// <summary>
        /// Entry point for re-laying out an item. The cast below throws if item is not a
        /// GraphicItem_Component, and InnerLogic must be set.
        /// </summary>
        public static void AutoShape(GraphicItem item)
        {
            List<Hotspot> hsList = new List<Hotspot>();

            // Collects the item's current hotspots before CreateGraphicItemFromHotspotList clears
            // SubGraphic, so the same Hotspot instances and their settings are carried into the
            // new layout.
            for (int i = 0; i< item.SubGraphic.Count; i++)
            {
                if (item.SubGraphic[i] is Hotspot)
                {
                    hsList.Add((Hotspot)item.SubGraphic[i]);
                }
            }

            List<Hotspot> hsInnerList = new List<Hotspot>();
            GraphicItem_Component comp = (GraphicItem_Component)item;
            // Inner-logic hotspots are read only for their names, flags, descriptions and y order;
            // they are never added to item.
            for (int i = 0; i < comp.InnerLogic.SubGraphic.Count; i++)
            {
                if (comp.InnerLogic.SubGraphic[i] is Hotspot)
                {
                    hsInnerList.Add((Hotspot)comp.InnerLogic.SubGraphic[i]);
                }
            }

            // Everything about the item's final size and children is decided inside this call.
            CreateGraphicItemFromHotspotList(item, hsList, hsInnerList);
        }
    }
}
