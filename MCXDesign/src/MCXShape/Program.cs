using System.Collections.Generic;

namespace MCXShape
{
    /// <summary>
    /// Globals of the shape editor, which runs inside the MCXDesign IDE: the IDE sets the program
    /// versions and whether it hosts the editor.
    /// </summary>
    public static class Program
    {
        public static MCXShapeGlobalConfigSettings GlobalConfig = new MCXShapeGlobalConfigSettings();
        public static string ProgramVer = "";
        public static string ProgramShortVer = "";
        public static bool IsRunningIntoDesign = false;
        /// <summary>Set when a loaded .mcxs had to be converted, so the IDE saves it at once.</summary>
        public static bool EnableSaveAfterConversion = false;
    }

    /// <summary>
    /// Settings of the shape editor; the IDE only creates them.
    /// </summary>
    public class MCXShapeGlobalConfigSettings
    {
    }
}

namespace MCXShape.Classi
{
    public static class UsefulFunctions
    {
        /// <summary>
        /// True when an item with this Dependence is in use: it depends on nothing, or on a name
        /// of the application's DefineList.
        /// </summary>
        public static bool IsValidForDependenceOLD(List<string> DefineList, string Dependence)
        {
            if (Dependence == null || Dependence.Trim() == "")
                return true;
            return DefineList != null && DefineList.Contains(Dependence.Trim());
        }
    }
}
