using System.Collections;
using UnityEngine;

/// <summary>
/// 扇形连射
/// Fires bulletLineCount fans one after another, interval seconds apart, each of
/// bulletSectorCount bullets spread evenly over angle degrees, so every ray of the fan becomes a
/// line of bullets. The direction is fixed when Emit is called.
/// </summary>
public class BulletSetSectorAndLine : BulletEmitter
{
    public int bulletSectorCount = 5;
    public int bulletLineCount = 3;
    /// <summary>
    /// Whole width of each fan in degrees.
    /// </summary>
    public float angle = 60;
    /// <summary>
    /// Seconds between two fans.
    /// </summary>
    public float interval = 0.15f;

    /// <summary>
    /// With no direction the emitter's own rotation is the centre of the fans.
    /// </summary>
    public override void Emit(Vector2? direction = null)
    {
        Quaternion baseRot = direction == null ? transform.rotation : Quaternion.FromToRotation(Vector2.right, direction.Value);
        if (interval <= 0)
        {
            for (int i = 0; i < bulletLineCount; i++)
            {
                EmitSector(baseRot);
            }
            return;
        }
        StartCoroutine(EmitLines(baseRot));
    }

    private IEnumerator EmitLines(Quaternion baseRot)
    {
        // The first fan leaves at once; 3 fans at 0.15 take 0.3 s.
        for (int i = 0; i < bulletLineCount; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(interval);
            }
            EmitSector(baseRot);
        }
    }

    private void EmitSector(Quaternion baseRot)
    {
        for (int i = 0; i < bulletSectorCount; i++)
        {
            var rot = baseRot * Quaternion.Euler(0f, 0f, BulletSetSector.SectorAngle(i, bulletSectorCount, angle)) * Quaternion.Euler(0f, 0f, Random.Range(-accuracy, accuracy));
            Vector3 pos = transform.position + rot * Vector3.right * offset;
            InitSetBullet(pos, rot);
        }
    }
}
