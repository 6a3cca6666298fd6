// Stand-in for UnityEngine namespaces that the game's files only import (UnityEngine.Serialization,
// UnityEngine.AI, UnityEngine.Networking, UnityEngine.SocialPlatforms, UnityEngine.Rendering):
// plain stand-in, one marker type each so that the namespaces exist.
namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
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

namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker { }
}
