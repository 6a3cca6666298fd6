/*
 * Serializable per-form settings: collider rectangle, Spine skeleton, bar offset and creature
 * sound.
 */
using System;
using UnityEngine;
using Spine.Unity;

[System.Serializable]
public class BodyFormData
{
    public Rect bodyColliderInfo;
    public SkeletonDataAsset skeletonData;
    public Vector3 barOffsetPos;
    public CreatureSound creatureSound;
}
