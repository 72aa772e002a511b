/*
 * Holds grid settings: a 16-pixel display grid and an 8-pixel movement grid by default.
 */
namespace MCXDesign
{
    public class MCXBlocksSettings
    {
        public int SettingsVer = 100;
        public int DisplayGridW = 16; 
        public int DisplayGridH = 16;
        public int MoveGridW = 8;
        public int MoveGridH = 8;
                
    }
}
