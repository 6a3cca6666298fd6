/*
 * Lets the Animator play its current first clip, then after that clip's length in scaled seconds
 * removes this component and the Animator, leaving the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReduiceAnimator : MonoBehaviour {
    private Animator _animator;
    private float time;
    // Start is called before the first frame update
    void Start() {
        _animator = GetComponent<Animator>();
        var clip = _animator.GetCurrentAnimatorClipInfo(0);
        time = clip[0].clip.length;
        StartCoroutine(DelayDestroy());
    }

    IEnumerator DelayDestroy() {
        yield return new WaitForSeconds(time);
        Destroy(this);
        Destroy(_animator);
    }

}
