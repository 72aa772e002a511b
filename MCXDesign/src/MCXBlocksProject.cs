/*
 * Defines a saved project with its views and library references, plus a header class holding only
 * the editor version. CreateFromFile loads the project from XML, records the path and then sets
 * Parent throughout the views tree. Each view's parent is a fresh wrapper item that points back at
 * the project, and each nested item's parent is the item containing it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MCXDesign
{
    public class MCXBlocksProject_Header
    {
        public int EditorVer;
    }

    public class MCXBlocksProject
    {
        public string  Version;
        public int BuildVer;
        public string Description;
        public int EditorVer;
       
        public bool EnableApplicationOverride;
        public string UserVirtualFunction;
        public string UserName;

        [XmlIgnore]
        public  string LoadPathName;

        public List<GraphicItem> Views = new List<GraphicItem>();
        public List<GraphicItem_Library> ProjectLibraries = new List<GraphicItem_Library>();
   
        public static MCXBlocksProject CreateFromFile(string cFileName)
        {
            MCXBlocksProject p = (MCXBlocksProject)Utils.LoadXMLParams(cFileName, new MCXBlocksProject());
            p.LoadPathName = cFileName;
            p.LinkParent();
            return p;
        }

        public void LinkParent()
        {
            GraphicItem_Prj G = new GraphicItem_Prj();
            G.Prj = this;

            foreach (GraphicItem c in Views)
            {
                    c.Parent = G;
                    LinkParent(c);
            }

        }

        private void LinkParent(GraphicItem grp)
        {
            // Every item reached must have a non-null SubGraphic, or the foreach throws.
            foreach (GraphicItem c in grp.SubGraphic)
            {
                    c.Parent = grp;
                    LinkParent(c);
            }
        }

        public class GraphicItem_Prj : GraphicItem
        {
            public MCXBlocksProject Prj;
        }

    }
}
