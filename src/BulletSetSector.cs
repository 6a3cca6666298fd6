using UnityEngine;

/// <summary>
/// 扇形散射
/// Fires bulletCount bullets at once, spread evenly over angle degrees centred on the direction.
/// With 5 bullets over 60 degrees they leave at -30, -15, 0, 15 and 30. A single bullet goes
/// straight; an angle of 360 or more spaces them as a full ring.
/// </summary>
public class BulletSetSector : BulletEmitter
{
    public int bulletCount = 5;
    /// <summary>
    /// Whole width of the fan in degrees.
    /// </summary>
    public float angle = 60;

    /// <summary>
    /// With no direction the emitter's own rotation is the centre of the fan.
    /// </summary>
    public override void Emit(Vector2? direction = null)
    {
        EmitFan(BaseRotation(direction), bulletCount, angle);
    }

    /// <summary>
    /// Angle of bullet index out of count in a fan of width degrees, centred on 0.
    /// </summary>
    public static float SectorAngle(int index, int count, float width)
    {
        if (count <= 1)
        {
            return 0;
        }
        // A full ring would put the first and last bullet on the same line, so it is divided by
        // count instead.
        float step = width >= 360f ? width / count : width / (count - 1);
        return -width / 2f + step * index;
    }
}
