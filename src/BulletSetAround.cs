/*
 * Fires bulletCount bullets evenly around a full circle, each offset units out and turned by
 * rotationZ plus the emitter's angle, with accuracy jitter.
 */
using UnityEngine;

/// <summary>
/// 散射
/// </summary>
public class BulletSetAround : BulletEmitter
{
    public int bulletCount;
    public float rotationZ;

    private float angleUnit;
    public void Start()
    {
        // Spacing is computed once in Start, so 8 bullets land 45° apart; later changes to
        // bulletCount don't change the spacing.
        angleUnit = 360f / bulletCount;
    }

    public override void Emit(Vector2? direction = null)
    {
        for (int i = 0; i < bulletCount; i++)
        {
            var rot = Quaternion.Euler(0f, 0f, i * angleUnit + rotationZ + transform.rotation.eulerAngles.z) * Quaternion.Euler(0f, 0f, Random.Range(-accuracy, accuracy));
            Vector3 pos = transform.position + rot * (Vector3)Vector2.right * offset;

            InitSetBullet(pos, rot);
        }
    }
}
