/*
 * When isRandomPlay is set, Start plays the idle loop from a random point. Damage plays hited once
 * and queues idle after it.
 */
using UnityEngine;
using NorbeVex;
using Spine.Unity;

public class SignalTower : MonoBehaviour, IDamageable
{
    public bool isRandomPlay = true;

    private SkeletonAnimation sk;

    private void Start()
    {
        sk = GetComponent<SkeletonAnimation>();

        if (isRandomPlay)
        {
            float randomValue = Random.Range(0f, 1f);
            ClientManager.Instance.ClearTracks(sk);
            var trackEntry = sk.state.SetAnimation(0, "idle", true);
            // For example, randomValue 0.25 starts a quarter of the way through the idle loop, so
            // towers do not sway together.
            trackEntry.TrackTime = trackEntry.AnimationEnd * randomValue;
        }
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        sk.state.SetAnimation(0, "hited", false);
        // A delay of 0 starts idle when hited ends.
        sk.state.AddAnimation(0, "idle", true, 0f);
    }
}
