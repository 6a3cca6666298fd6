/*
 * Bullet movement whose path bends upward over time, like something drifting up.
 */
using UnityEngine;

/// <summary>
/// 漂浮
/// </summary>
public class BulletMovementFloat : MonoBehaviour
{
    public float addRate = 5f;
    public float maxRate = 20f;

    private Bullet bullet;

    private void OnEnable()
    {
        bullet = GetComponent<Bullet>();
        if (bullet == null)
            return;
        bullet.SetupMovement(Float);
    }

    private void OnDisable()
    {
        if (bullet == null)
            return;
        bullet.SetupMovement(null);
    }

    public void Float(Bullet bullet)
    {

        Vector3 rateOfSpeed = transform.right * bullet.speed;
        // Adds addRate per second to the velocity's y part while it is below maxRate; heading and
        // networked speed then follow the new velocity.
        if (rateOfSpeed.y < maxRate)
            rateOfSpeed.y += addRate * Time.deltaTime;

        transform.rotation = Quaternion.LookRotation(Vector3.forward, Quaternion.Euler(0f, 0f, 90f) * rateOfSpeed);
        bullet.Networkspeed = rateOfSpeed.magnitude;
        transform.Translate(Vector3.right * bullet.speed * Time.deltaTime);
    }
}
