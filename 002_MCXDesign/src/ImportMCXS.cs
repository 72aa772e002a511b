using System;

namespace MCXDesign
{
    /// <summary>
    /// Placeholder until "7. MCXDesign: generate the controller code on save, and import a .mcxs".
    /// </summary>
    public static class ImportMCXS
    {
        public static GraphicItem CreateFromMCXS(string cFileName)
        {
            throw new NotImplementedException("7. MCXDesign: generate the controller code on save, and import a .mcxs");
        }
    }
}
