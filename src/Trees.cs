/*
 * Plays a looping idle from a random offset when isRandomPlay is set. Damage plays shake once, and
 * the Complete handler puts idle back after it.
 */
using UnityEngine;
using NorbeVex;
using Spine.Unity;

public class Trees : MonoBehaviour, IDamageable
{
    public bool isRandomPlay = true;

    private SkeletonAnimation sk;

    private void Awake()
    {
        sk = GetComponent<SkeletonAnimation>();
    }

    private void Start()
    {
        // The handler is subscribed in Start, which runs after Awake has cached sk.
        sk.state.Complete += HandleComplete;

        if (isRandomPlay)
        {
            float randomValue = Random.Range(0f, 1f);
            var trackEntry = sk.state.SetAnimation(0, "idle", true);
            trackEntry.TrackTime = trackEntry.AnimationEnd * randomValue;
        }
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        sk.state.SetAnimation(0, "shake", false);
    }

    private void HandleComplete(Spine.TrackEntry trackEntry)
    {
        Spine.Animation animation = trackEntry.Animation;
        // Every loop of idle also raises Complete, but only a finished shake switches the
        // animation.
        if (animation.Name == "shake")
        {
            sk.state.SetAnimation(0, "idle", true);
        }
    }
}
