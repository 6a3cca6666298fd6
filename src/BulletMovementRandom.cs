/*
 * Bullet movement that flies straight and, after each unit of distance, turns by a random angle
 * within ±maxAngle.
 */
using UnityEngine;

/// <summary>
/// 随机x方向上变化
/// </summary>
public class BulletMovementRandom : MonoBehaviour
{
    public float maxAngle = 60f;
    public float coolDown = 0.5f;

    private Bullet bullet;
    private float timer;

    private void OnEnable()
    {
        bullet = GetComponent<Bullet>();
        if (bullet == null)
            return;
        bullet.SetupMovement(RandomMove);
    }

    private void OnDisable()
    {
        // Because the component removes itself on disable, a reused bullet keeps this movement
        // only if it is added again.
        Destroy(this);
        if (bullet != null)
            bullet.SetupMovement(null);
    }

    private void RandomMove(Bullet bullet)
    {
        transform.Translate(Vector3.right * bullet.speed * Time.deltaTime);
        timer += Time.deltaTime * bullet.speed;
        if (timer > 1f)
        {
            transform.Rotate(Random.Range(-maxAngle, maxAngle) * Vector3.forward);
            timer = 0f;
        }
    }
}
