/*
 * Holds one post-processing profile, set in the inspector and exposed read-only through Post.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

// 每个场景独有的后处理
public class PostControl : MonoBehaviour
{
    public PostProcessProfile post;

    public PostProcessProfile Post
    {
        get
        {
            return post;
        }
    }
}
