// Stand-in for UnityEngine namespaces that the game's files only import (UnityEngine.Serialization,
// UnityEngine.AI, UnityEngine.Networking, UnityEngine.SocialPlatforms): plain stand-in, one marker
// type each so that the namespaces exist. (UnityEngine.Rendering exists through its PostProcessing
// namespace.)
namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.AI
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker { }
}
