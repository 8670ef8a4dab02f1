// Namespaces stand-in: src/ names these only in using lines and uses nothing from them, so they are declared empty here (one compilation, so an empty namespace is enough).
namespace Miscs {}
namespace IcoCommand {}
namespace UITween {}
namespace LibTransaction {}
namespace LibNativeUtil {}
namespace Galvitia {}
namespace SimpleJSON {}
namespace LitJson {}
