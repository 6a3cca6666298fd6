/*
 * Maps animation categories to animation names for a weapon. Each property scans
 * customAnimationList in order and returns the first matching entry's name, or null when none
 * match or the list is empty. When a category appears more than once, only its first entry is
 * used.
 */
using UnityEngine;

public class WeaponCustomAnimation : MonoBehaviour
{
    public WeaponAnimationAsset[] customAnimationList;

    public string IdleAnimation
    {
        get
        {
            for (int i = 0; i < customAnimationList.Length; i++)
            {
                WeaponAnimationAsset ani = customAnimationList[i];
                if (ani.category == AnimationCategory.Idle)
                {
                    return ani.animation;
                }
            }
            return null;
        }
    }

    public string AttackAnimation
    {
        get
        {
            for (int i = 0; i < customAnimationList.Length; i++)
            {
                WeaponAnimationAsset ani = customAnimationList[i];
                if (ani.category == AnimationCategory.Attack)
                {
                    return ani.animation;
                }
            }
            return null;
        }
    }

    public string ReloadAnimation
    {
        get
        {
            for (int i = 0; i < customAnimationList.Length; i++)
            {
                WeaponAnimationAsset ani = customAnimationList[i];
                if (ani.category == AnimationCategory.Reload)
                {
                    return ani.animation;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Tags for list entries, each read by one of the three properties.
    /// </summary>
    public enum AnimationCategory
    {
        Idle,
        Attack,
        Reload
    }

    /// <summary>
    /// Serializable so category and name pairs can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class WeaponAnimationAsset
    {
        public AnimationCategory category;
        public string animation;
    }
}
