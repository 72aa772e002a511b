// The application builder MCXBuildDLL is named only in a using line (MCXBlocksEditor.cs) and
// none of its types is used, so its namespace is declared empty.
namespace MCXBuildDLL { }
