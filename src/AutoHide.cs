/*
 * Deactivates its game object once duration seconds have passed since it was last enabled, in
 * scaled or unscaled time. Child particle systems can optionally be stopped a little before that.
 * The timer and the particle flag are reset on every enable, so a pooled object counts down again
 * each time it is reused. When the object has a NetworkIdentity and a server is running, it is
 * also unspawned.
 */
using UnityEngine;
using Mirror;

public class AutoHide : MonoBehaviour
{
    public float duration;
    public bool isUnscaleTime = false;
    /// <summary>
    /// Lead time in seconds for stopping child particles, where zero turns the early stop off; with
    /// duration 2 and a value of 0.5, particles stop once the timer passes 1.5.
    /// </summary>
    public float particleHideEarly = 0;
    /// <summary>
    /// 計時
    /// </summary>
    private float timer;
    /// <summary>
    /// Makes sure the particle systems are stopped only once per enable.
    /// </summary>
    private bool isStopParticle;

    /// <summary>
    /// 是否為網路連線物件
    /// </summary>
    private bool isNetwork; 

    void Awake() {
        isNetwork = GetComponent<NetworkIdentity>() != null;
    }

    void OnEnable()
    {
        timer = 0;
        isStopParticle = false;
    }

    // Update is called once per frame
    void Update()
    {
        timer += isUnscaleTime ? Time.unscaledDeltaTime : Time.deltaTime;

        // do particle precaution for particle hide
        if (particleHideEarly != 0 && timer + particleHideEarly > duration && isStopParticle == false) {
            isStopParticle = true;
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in particleSystems) {
                p.Stop();
            }
        }

        // close itself
        if(timer > duration) {
            gameObject.SetActive(false);

            // Update stops running after the deactivation above, so the unspawn check runs in the
            // same frame as the hide.
            if(isNetwork == true && NetworkServer.active == true) {
                NetworkServer.UnSpawn(gameObject);
            }
        }
    }
}
