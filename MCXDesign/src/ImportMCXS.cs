using System.IO;
using MCXShape;

namespace MCXDesign
{
    /// <summary>
    /// Makes the canvas item of a .mcxs file dropped on the editor: the board of its controller
    /// model, drawn as the wiring page draws it when it is rebuilt from the .mcxs, described by the
    /// file's name. The editor names it when it is added.
    /// </summary>
    public static class ImportMCXS
    {
        /// <summary>The board item of the file's model; null when the file cannot be read or names no model.</summary>
        public static GraphicItem CreateFromMCXS(string cFileName)
        {
            MCXShapeData none = new MCXShapeData();
            MCXShapeData data = (MCXShapeData)Utils.LoadXMLParams(cFileName, none);
            if (data == none || data.MCXModel == null || data.MCXModel.Trim() == "")
                return null;

            GraphicItem item = new GraphicItem();
            item.Description = Path.GetFileName(cFileName);
            item.ItemType = data.MCXModel.ToUpper().Trim();
            item.width = 517;
            item.height = 594;
            item.LineThickness = 1;
            item.fill_color = -1;
            item.border_color = -1;
            return item;
        }
    }
}
