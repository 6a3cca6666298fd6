// Stand-in for namespaces the game only imports (MEC, Sirenix.Utilities, Pathfinding.Serialization.JsonFx): plain stand-in, nothing in them is used.
// An empty namespace is not visible from another assembly, so each holds one internal placeholder type.
namespace MEC
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Sirenix.Utilities
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    internal static class NamespacePlaceholder
    {
    }
}
