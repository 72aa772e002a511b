// Stand-in for outside libraries of MCXDesign (002): Nevron.Rendering (a drawing library) and
// Mutant.MCNetShared / Mutant.ModbusTCPServ (the controllers' network and Modbus/TCP libraries).
// The sources name them only in using lines and use none of their types, so the namespaces are
// declared empty.
namespace Nevron.Rendering { }
namespace Mutant.MCNetShared { }
namespace Mutant.ModbusTCPServ { }
