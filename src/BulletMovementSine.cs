/*
 * Bullet movement that weaves about its heading: the heading offset follows the sine of a phase,
 * and a growing amplitude slows the phase so each swing gets longer.
 */
using UnityEngine;

/// <summary>
/// 正弦曲线
/// </summary>
public class BulletMovementSine : MonoBehaviour
{
    public float amplitude = 0.2f;//振幅
    public float amplitudeAddRate = 0.3f;//振幅增量

    private Bullet bullet;
    private float timer;

    private void OnEnable()
    {
        bullet = GetComponent<Bullet>();
        if (bullet == null)
            return;
        bullet.SetupMovement(SineMove);
        bullet.range *= 1.5f;
    }

    private void OnDisable()
    {
        Destroy(this);
        if (bullet == null)
            return;
        bullet.SetupMovement(null);
    }

    private void SineMove(Bullet bullet)
    {
        transform.Translate(Vector3.right * bullet.speed * Time.deltaTime);
        amplitude += Time.deltaTime * bullet.speed * amplitudeAddRate;
        float timerOld = timer;
        timer += Time.deltaTime * bullet.speed / amplitude;
        // Rotating by the change in sin keeps the offset at sin(timer) radians, swinging between
        // about -57° and +57°.
        transform.Rotate(0f, 0f, (Mathf.Sin(timer) - Mathf.Sin(timerOld)) * Mathf.Rad2Deg);
    }
}
