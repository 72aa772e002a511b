using System.IO;
using MCXShape;

namespace MCXDesign
{
    /// <summary>
    /// Placeholder until "7. MCXDesign: generate the controller code on save": it generates no
    /// code yet, so a save writes empty application sources and no library sources.
    /// </summary>
    public class TCodeGenerator
    {
        public void GenerateCode(TProjectManager Project, FileInfo ProjectFile, MCXShapeData ShapeData)
        {
        }

        public void GenerateUICode(TProjectManager Project, MCXShapeData ShapeData)
        {
        }

        public void GenerateLibCode(TProjectManager Project, FileInfo LibraryFile)
        {
        }

        public string GetOutputCode()
        {
            return string.Empty;
        }

        public string GetOutputUICode()
        {
            return string.Empty;
        }

        public string GetOutputCodeComponent()
        {
            return string.Empty;
        }

        public string GetOutputCodeBrick()
        {
            return string.Empty;
        }
    }
}
