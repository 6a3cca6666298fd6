using System.Collections;
using UnityEngine;

/// <summary>
/// 直线连射
/// Fires bulletCount bullets one after another along one direction, interval seconds apart. The
/// direction is fixed when Emit is called, so the whole line follows the same path even if the
/// emitter turns meanwhile.
/// </summary>
public class BulletSetLine : BulletEmitter
{
    public int bulletCount = 3;
    /// <summary>
    /// Seconds between two bullets of the line.
    /// </summary>
    public float interval = 0.1f;

    /// <summary>
    /// With no direction the emitter's own rotation is used.
    /// </summary>
    public override void Emit(Vector2? direction = null)
    {
        Quaternion baseRot = direction == null ? transform.rotation : Quaternion.FromToRotation(Vector2.right, direction.Value);
        if (interval <= 0)
        {
            for (int i = 0; i < bulletCount; i++)
            {
                EmitOne(baseRot);
            }
            return;
        }
        StartCoroutine(EmitLine(baseRot));
    }

    private IEnumerator EmitLine(Quaternion baseRot)
    {
        // The first bullet leaves at once; with 3 bullets and 0.1 the last leaves at 0.2 s.
        for (int i = 0; i < bulletCount; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(interval);
            }
            EmitOne(baseRot);
        }
    }

    private void EmitOne(Quaternion baseRot)
    {
        var rot = baseRot * Quaternion.Euler(0f, 0f, Random.Range(-accuracy, accuracy));
        Vector3 pos = transform.position + rot * Vector3.right * offset;
        InitSetBullet(pos, rot);
    }
}
