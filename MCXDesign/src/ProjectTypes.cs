namespace MCXDesign
{
    /// <summary>
    /// Kinds of project held in GlobalConfig.ProjectType: 0 an application (.mcxb), 1 a library
    /// (.mcxlib). ApplicationManager and PRODUCTION are other names of the application, used where
    /// the wiring page and the .mcxs I/O lists are kept in step.
    /// </summary>
    public static class ProjectType
    {
        public const int Application = 0;
        public const int Library = 1;
        public const int ApplicationManager = Application;
        public const int PRODUCTION = Application;
    }

    /// <summary>
    /// Index of a view in MCXBlocksProject.Views (0 logic, 1 system, 2 wiring, 3 user interface).
    /// </summary>
    public enum ViewType
    {
        ElectricWiring = 2
    }

    /// <summary>
    /// Polarity of a digital channel in the .mcxs: 0 normally closed, 1 normally open.
    /// </summary>
    public enum DigitalPolarity
    {
        NormallyClosed = 0
    }

    /// <summary>
    /// GraphicItem_Component.Appearance: 0 drawn by hand, 1 redrawn by Reshape.AutoShape.
    /// </summary>
    public enum TComponentAppearance
    {
        Manual = 0,
        Automatic = 1
    }

    /// <summary>
    /// GraphicItem.ResizeMode: 0 no resize, 1 crop, 2 stretch, 3 keep ratio.
    /// </summary>
    public enum eResizeMode
    {
        Original = 0,
        Crop = 1,
        AspectRatio = 3
    }
}
