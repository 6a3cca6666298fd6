/*
 * Bullet movement that snakes in alternating arcs: turning builds with distance until it passes
 * maxRotate, then the turn flips side and the build-up restarts. Enabling also gives a random
 * heading and 1.5× range.
 */
using UnityEngine;

/// <summary>
/// 螺线运动Pro
/// </summary>
public class BulletMovementMultiVortex : MonoBehaviour
{
    public float maxRotate = 60f;
    public float rotateAddRate = 1f;
    public bool autoDestroy = true;
    public bool isRandomTimer;

    private Bullet bullet;
    private float timer;
    private float rate;

    private void OnEnable()
    {
        bullet = GetComponent<Bullet>();
        if (bullet == null)
            return;
        bullet.SetupMovement(VortexMove);
        bullet.range *= 1.5f;
        rate = rotateAddRate;
        transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
        // A random start on the ramp keeps bullets fired together from swinging in step.
        this.timer = isRandomTimer ? Random.Range(0f, Mathf.Abs(maxRotate / rate)) : 0f;
    }

    private void OnDisable()
    {
        if(autoDestroy)
            Destroy(this);
        if (bullet == null)
            return;
        bullet.SetupMovement(null);
    }

    public void VortexMove(Bullet bullet)
    {
        float moveDistance = bullet.speed * Time.deltaTime;
        transform.Translate(Vector3.right * moveDistance);
        timer += moveDistance;
        // With rate 1 and maxRotate 60, the turn per unit reaches 60 after 60 units travelled,
        // then flips sign.
        float tempRate = rate * timer;
        if (Mathf.Abs(tempRate) > maxRotate)
        {
            this.timer = 0f;
            this.rate = -rate;
        }
        transform.Rotate(0f, 0f, tempRate * moveDistance);
    }
}
