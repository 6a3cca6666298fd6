/*
 * Spiral movement: the bullet turns while it moves, and the turn per unit eases from rotate down
 * to minRotate with distance, so the loop widens. Enabling also multiplies range by 1.5.
 */
using UnityEngine;

/// <summary>
/// 螺线运动
/// </summary>
public class BulletMovementVortex : MonoBehaviour
{
    public float rotate = 60f;
    public float rotateSubRate = 1f;
    public float minRotate = 30f;
    public bool autoDestroy = true;

    private Bullet bullet;
    private float timer;

    private void OnEnable()
    {
        bullet = GetComponent<Bullet>();
        if (bullet == null)
            return;
        bullet.SetupMovement(VortexMove);
        bullet.range *= 1.5f;
        this.timer = 0f;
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
        transform.Translate(Vector3.right * bullet.speed * Time.deltaTime);
        timer += Time.deltaTime * bullet.speed;
        // With defaults, the turn per unit starts at 60 and reaches the floor of 30 after 30 units
        // of travel.
        transform.Rotate(0f, 0f, Mathf.Max(minRotate, rotate - timer * rotateSubRate) * bullet.speed * Time.deltaTime);
    }
}
