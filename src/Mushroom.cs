/*
 * A non-trigger collider entering the mushroom sets the animator's isPressed. When it leaves, a
 * timer starts, and after resetTime it clears isPressed and fires Reset. The public methods play
 * the child particle systems and the sounds at this position.
 */
using UnityEngine;

public class Mushroom : MonoBehaviour
{
    public float resetTime;

    public ParticleSystem[] particles;

    public AudioClip[] crushSound;
    public AudioClip upSound;
    public bool willReset = true;

    private Animator ani;
    private float timer;

    private bool startReset;

    void Start()
    {
        ani = GetComponent<Animator>();
        // Replaces any particles set in the inspector with all ParticleSystems under this object.
        particles = GetComponentsInChildren<ParticleSystem>();
        timer = 0f;
        startReset = false;
    }

    void Update()
    {
        // The timer runs only after an exit, and only when willReset is on.
        if (!willReset || !startReset)
            return;

        timer += Time.deltaTime;
        // With resetTime 2, the reset happens on the first frame where the total passes 2 s. An
        // entry during the countdown sets isPressed again but does not stop the timer.
        if (timer > resetTime)
        {
            timer = 0f;
            ani.SetBool("isPressed", false);
            ani.SetTrigger("Reset");
            startReset = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Ignoring trigger colliders means only solid bodies press the mushroom.
        if (other.isTrigger)
            return;

        ani.SetBool("isPressed", true);
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.isTrigger)
            return;

        startReset = true;
    }

    public void PlayParticle()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            // Clearing before Play restarts each effect from empty, even if it is still playing.
            particles[i].Clear();
            particles[i].Play();
        }
    }
    public void PlayCrushSound()
    {
        // The integer Random.Range excludes its maximum, so any clip index can be chosen.
        AudioClip clip = crushSound[UnityEngine.Random.Range(0, crushSound.Length)];
        SFXManager.SharedInstance.PlaySound(clip, 0.4f, 1f, transform.position);
    }
    public void PlayUpSound()
    {
        SFXManager.SharedInstance.PlaySound(upSound, 0.4f, 1f, transform.position);
    }
}
