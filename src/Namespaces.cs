// Namespaces that files name in a using but from which they need no type.
namespace EvbeRo.Service { }
namespace EvbeRo.Common { }
namespace EvbeRo.Requests { }
namespace CustomExtentions { }
