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
        Quaternion baseRot = BaseRotation(direction);
        EmitVolleys(bulletCount, interval, () => EmitAlong(baseRot));
    }
}
