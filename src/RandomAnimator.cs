/*
 * Starts an Animator after a random delay of 0 to 1 second, so copies of the object do not animate
 * in step.
 */
using UnityEngine;

public class RandomAnimator : MonoBehaviour
{
    Animator _animator;
    float timer;
    float randomTime;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        // On Switch, iOS and Android both components are removed and the animation never plays.
        // Destroy takes effect later, so the return stops the code below from running.
        if (Application.platform == RuntimePlatform.Switch || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            Destroy(this);
            Destroy(_animator);
            return;
        }
        _animator.enabled = false;
        randomTime = Random.Range(0f, 1f);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer > randomTime)
        {
            _animator.enabled = true;
            // The component removes itself once the Animator has been enabled.
            Destroy(this);
        }
    }
}
