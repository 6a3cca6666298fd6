/*
 * Plays animationName once on track 0 each time the object is enabled and deactivates the object
 * when that play completes.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(SkeletonAnimation))]
public class SpineAutoHide : MonoBehaviour {
    [SpineAnimation] public string animationName;

    private void OnEnable() {
        GetComponent<SkeletonAnimation>().state.SetAnimation(0, animationName, false).Complete += a => {
            gameObject.SetActive(false);
        };
    }
}
