/*
 * Works out at Start how long a spawned effect lasts by taking the longest of its child particle
 * systems, DOTween animations and BiboxAnimation components. Each frame after that time, it hides
 * the object once no non-looping child audio is still playing; networked instances are also
 * unspawned on the server. A looping, emitting particle system sets the length to -1, which turns
 * the automatic hide off. The timer resets on enable, but the length is computed only once.
 */
using Mirror;
using UnityEngine;

public class AutoHideParticle : NetworkBehaviour
{
    private float timer;
    private float duration;
    
    private AudioSource[] audioSources;

    private bool isNetwork;
    // Start is called before the first frame update
    void Start()
    {
        duration = ParticleSystemLength(transform);
        audioSources = transform.GetComponentsInChildren<AudioSource>();
        isNetwork = GetComponent<NetworkIdentity>() != null;
    }

    private void OnEnable()
    {
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // -1 comes from ParticleSystemLength when a looping emitter is found, which never finishes
        // on its own.
        if(duration == -1)
        {
            return;
        }
        
        timer += Time.deltaTime;
        if(timer > duration)
        {
            // While any non-looping sound still plays, this returns and the whole check repeats
            // next frame; looping sounds are skipped because they would never end.
            foreach (AudioSource audioSource in audioSources) {
                if (audioSource.isPlaying && !audioSource.loop) {
                    return;
                }
            }

            OnFinish();
        }
    }

    /// <summary>
    /// A particle system counts as start delay plus the larger of its duration and start lifetime;
    /// for example, delay 0.2, duration 1 and lifetime 1.5 give 1.7. Tweens count delay plus
    /// duration, and the result is the largest value found, or 0 when there is nothing to measure.
    /// </summary>
    private float ParticleSystemLength(Transform transform)
    {
        ParticleSystem[] particleSystems = transform.GetComponentsInChildren<ParticleSystem>();

        float length = 0;

        foreach (ParticleSystem particleSystem in particleSystems)
        {
            // Disabled systems are skipped before the loop test, so a looping system that emits
            // nothing does not stop the auto-hide.
            if(particleSystem.emission.enabled == false)
            {
                continue;
            }
            if (particleSystem.main.loop)
            {
                return -1;
            }
            float len = 0;

            len = particleSystem.main.startDelayMultiplier + Mathf.Max(particleSystem.main.duration, particleSystem.main.startLifetimeMultiplier);
            
            if (len > length) {
                length = len;
            }
        }

        DG.Tweening.DOTweenAnimation[] doTweenAnimations = transform.GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
        foreach (DG.Tweening.DOTweenAnimation doTweenAnimation in doTweenAnimations)
        {
            float len = doTweenAnimation.delay + doTweenAnimation.duration;
            if (len > length)
            {
                length = len;
            }
        }

        BiboxAnimation[] biboxAnimations = transform.GetComponentsInChildren<BiboxAnimation>();
        foreach (BiboxAnimation biboxAnimation in biboxAnimations)
        {
            // Sprite count times duration; for example, 12 sprites with 0.05 give 0.6.
            float len = biboxAnimation.sprites.Length * biboxAnimation.duration;
            if (len > length)
            {
                length = len;
            }
        }
        return length;
    }

    /// <summary>
    /// 觸發結束後的動作
    /// </summary>
    private void OnFinish()
    {
        // Also reset in OnEnable.
        timer = 0;
        gameObject.SetActive(false);

        if(isNetwork && isServer) {
            NetworkServer.UnSpawn(gameObject);
        }
    }
}
