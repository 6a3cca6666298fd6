// Stand-in for UnityEngine.Rendering.PostProcessing (post-processing stack v2): plain stand-in.
// The profile is only held in fields; no effects run.

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject
    {
    }
}
