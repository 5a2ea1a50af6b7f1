// Namespaces of the game that its files import but take no type from; declared empty so those using
// directives compile.
namespace Garrovio.Levels { }
namespace Garrovio.Audio { }
namespace Garrovio.VFX { }
namespace Garrovio.AI { }
namespace Garrovio.Utilities { }
namespace Garrovio.Ring { }
