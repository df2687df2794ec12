// Namespaces named by usings whose files need none of their types; declared empty so they exist.
namespace EvbeRo.Game.LevelGraphs { }
namespace EvbeRo.Game.Queue { }
