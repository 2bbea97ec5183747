// Namespaces of the maker's libraries that some files import; the types the game uses from them
// live in the global namespace.
namespace TinyCore { }
namespace TinyTools { }
namespace TinyPools { }
namespace TinyJSON { }
namespace PribeZa.UI { }
namespace RenlaVan.Ext { }
namespace Valteren.Battle { }
namespace PRIDALIN.Extensions { }
namespace PRIDALIN.ArenaStars.GameFramework { }
