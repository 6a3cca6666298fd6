/*
 * Simulates an item dropped and bouncing in a top-down view: a height above a moving shadow point
 * rises and falls under gravity, and each landing loses energy until it rests. DropMove replaces
 * the bullet's movement and starts one frame after enabling. Walls reflect the shadow's path, and
 * at rest the sprite may switch to finalLayer.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 掉落
/// </summary>
public class BulletMovementDrop : MonoBehaviour
{
    private const float shadowRadius = 0.3f;

    public string finalLayer = "";
    public float verticalSpeedBegin = 2f;
    public float casingHeightBegin = 0.5f;
    private float gravity = -9.8f;
    public float angularSpeedMin = -720f;
    public float angularSpeedMax = 720f;
    public float bounce = 0.5f;
    protected bool isStopped = true;
    private Bullet bullet;
    protected float speed;
    private float verticalSpeed;
    private float casingHeight;
    protected Vector3 direction;
    private float angle;
    private float angularSpeed;
    private Vector3 shadowPosition;
    public SoundMod soundMod;

    private SpriteRenderer sr;
    private string initalLayer;

    void Awake()
    {
        bullet = GetComponent<Bullet>();
        sr = GetComponent<SpriteRenderer>();
        if(sr != null)
        {
            initalLayer = sr.sortingLayerName;
        }
    }

    void OnEnable()
    {
        bullet.SetupMovement(DropMove);
        StartCoroutine(SetDirection());
    }

    void OnDisable()
    {

        isStopped = true;
    }

    IEnumerator SetDirection()
    {
        // Waiting a frame lets speed and rotation that the spawner sets in the same frame be
        // picked up.
        yield return 0;

        speed = bullet.speed;
        verticalSpeed = verticalSpeedBegin;
        angle = transform.rotation.eulerAngles.z;
        direction = transform.right;
        angularSpeed = Random.Range(angularSpeedMin, angularSpeedMax) * speed;
        casingHeight = casingHeightBegin;
        // The shadow starts casingHeight below the sprite; the sprite is always drawn at the
        // shadow plus height on y.
        shadowPosition = transform.position - Vector3.up * casingHeight;

        isStopped = false;
        if(soundMod != null)
        {
            soundMod.Play();
        }
        if(initalLayer != null && initalLayer != "" && sr != null)
        {
            sr.sortingLayerName = initalLayer;
        }
    }

    void End()
    {
        isStopped = true;
        if(finalLayer != null && finalLayer != "" && sr != null)
        {
            sr.sortingLayerName = finalLayer;
        }
    }

    protected void DropMove(Bullet bullet)
    {
        // Stays frozen before SetDirection runs and after End or OnDisable.
        if (isStopped)
            return;

        verticalSpeed += gravity * Time.deltaTime;

        casingHeight += verticalSpeed * Time.deltaTime;

        angle += angularSpeed * Time.deltaTime;

        if (casingHeight <= 0)
            Bounce();

        transform.rotation = Quaternion.Euler(0f, 0f, angle);

        // Walls are tested from the shadow, not the sprite, over this frame's travel on the
        // Terrain and Default layers.
        var ray = Physics2D.CircleCast(shadowPosition, shadowRadius, direction, speed * Time.deltaTime, (1 << LayerMask.NameToLayer("Terrain") | (1 << LayerMask.NameToLayer("Default"))));
        // Only solid surfaces facing against the motion reflect it.
        if (ray && !ray.collider.isTrigger && Vector3.Dot(direction, ray.normal) < 0f)
        {
            direction = Vector3.Reflect(direction, ray.normal);

            Bounce();
        }

        shadowPosition += direction * speed * Time.deltaTime;
        Vector3 final = shadowPosition;
        final.y += casingHeight;
        transform.position = final;
    }

    void Bounce()
    {
        casingHeight = 0f;

        // A landing at -4 with bounce 0.5 rebounds at 2; once the rebound is 0.1 or less, the
        // object stops. Horizontal speed is scaled by bounce as well.
        verticalSpeed = -verticalSpeed * bounce;
        if (verticalSpeed <= 0.1f)
            End();

        angularSpeed = Random.Range(angularSpeedMin, angularSpeedMax) * speed;

        speed *= bounce;

        ChangeSortingOrder();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        ContactPoint2D[] contacts = new ContactPoint2D[2];
        coll.GetContacts(contacts);
        // Only the first contact decides: within 45° of straight up, y flips, otherwise x flips;
        // speed then drops to 70%.
        if (Mathf.Abs(Vector2.Angle(contacts[0].point - (Vector2)transform.position, Vector2.up)) < 45f)
        {
            direction.y = -direction.y;
        }
        else
        {
            direction.x = -direction.x;
        }
        speed *= 0.7f;

        ChangeSortingOrder();
    }

    protected void ChangeSortingOrder()
    {
        var sr = GetComponentInChildren<Renderer>();
        // Lower objects draw in front: y = 1.5 gives order -150, and y = -2 gives 200.
        int sortingOrder = -(int)(transform.position.y*100);
        sr.sortingOrder = sortingOrder;
    }
}
