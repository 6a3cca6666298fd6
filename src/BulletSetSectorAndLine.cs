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
        Quaternion baseRot = BaseRotation(direction);
        EmitVolleys(bulletLineCount, interval, () => EmitFan(baseRot, bulletSectorCount, angle));
    }
}
