/*
 * Holds editor-wide settings: the last project, default and library-import paths, the editor
 * window position, two integer options and a settings version.
 */
using System;

namespace MCXDesign
{
    public class MCXBlocksGlobalSettings
    {
        public int SettingsVer = 100;
        public String LastPrj = "";
        public String DefaultPrjPath = "";
        public String LastImportLibPrjPath = "";
        public Utils.TWindowPosition EditorWindowPos = new Utils.TWindowPosition();
        public int EditHelp;
        public int ProjectType;
    }
}
