/*
 * A base for timed bombs that ignores trigger contacts and lifts its range so that travel does not
 * end it. Its timer counts each frame, and once past duration the server calls EndDamage, which
 * runs the subclass Explosion before the base ending. In the last third of the duration it plays
 * the tween and swaps to the warning material. The timer resets on disable for pooled reuse.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public abstract class BulletDropBomb : Bullet
{
    public float duration = 3f;
    public DOTweenAnimation dtAnimation;
    public Material warningMaterial;

    protected float timer;
    private Material initalMaterial;
    private Renderer render;

    protected abstract void Explosion();

    /// <summary>
    /// The empty override means contacts neither damage nor end the bomb.
    /// </summary>
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
    }

    protected override void Awake()
    {
        base.Awake();

        render = GetComponentInChildren<Renderer>();
        if (null != render && null != warningMaterial)
        {
            // The original material is saved only when a warning material exists, matching the
            // swap in Update.
            initalMaterial = render.material;
        }
    }

    public override void Setup(float speed, float range, bool isPenetration = false)
    {
        base.Setup(speed, range, isPenetration);
        // This is set after base.Setup, so it overrides any range passed in.
        this.range = 9999f;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        timer = 0;
    }

    public override void EndDamage()
    {
        Explosion();

        base.EndDamage();
    }

    protected override void Update()
    {
        base.Update();

        timer += Time.deltaTime;
        if (timer > duration && NetworkServer.active)
        {
            EndDamage();
        }

        if (null != dtAnimation)
        {
            // duration / 1.5 is two thirds of the duration, so with duration 3 the warning starts
            // after 2 seconds.
            if (timer > duration / 1.5f)
            {
                dtAnimation.DOPlay();
            }
            else
            {
                dtAnimation.DOPause();
            }
        }

        if (null != warningMaterial)
        {
            if (timer > (duration / 1.5f))
            {
                render.material = warningMaterial;
            }
            else
            {
                render.material = initalMaterial;
            }
        }
    }
}
