using System;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Data of one TransformTweenClip: where the bound Transform moves from and to.
/// </summary>
[Serializable]
public class TransformTweenBehaviour : PlayableBehaviour
{
    public Transform startLocation;
    public Transform endLocation;
}
