// Namespaces that some files import with nothing in them.
namespace NorbeVex.Ingame { }
namespace NorbeVex.CreatureAction { }
namespace NorbeVex.UI { }
namespace NorbeVex.Sound { }
namespace NorbeVex.Mixed { }
namespace NorbeVex.Logic.Action { }
namespace PlayerVariable { }
