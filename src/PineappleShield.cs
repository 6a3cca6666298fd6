using UnityEngine;

/// <summary>
/// Implements a periodic melee shield that deflects oncoming Bullets. A bullet is deflected when
/// its heading falls within angleRange of head-on for the shield's facing. It is turned to the
/// shield's rotation plus a random spread, and clients spawn a hit effect. Other mutex objects are
/// ignored.
/// </summary>
public class PineappleShield : MeleePeriodDamage
{
    public float angleRange;
    protected override void DamageMutex(DamageObject dmg)
    {
        if (dmg is Bullet)
        {
            var b = dmg as Bullet;
            // A y rotation above 90 means the shield is flipped to face the other way.
            bool isReverse = transform.rotation.eulerAngles.y > 90;
            // Adding 180 degrees gives the direction the bullet comes from. For an upright shield,
            // a bullet at z 170 gives 350, shifted to -10, which lies inside an angleRange of 30.
            float dAngle = (Quaternion.Euler(0, 0, 180) * b.transform.rotation).eulerAngles.z;
            if (!isReverse && dAngle > 180)
            {
                dAngle -= 360;
            }
            // 在范围角度内全部偏折
            if (!isReverse && dAngle > -angleRange && dAngle < angleRange
                || isReverse && dAngle > 180 - angleRange && dAngle < 180 + angleRange)
            {
                dmg.transform.rotation = this.transform.rotation * Quaternion.Euler(0, 0, Random.Range(-angleRange, angleRange));
                ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFxShieldHit, dmg.transform.position);
            }
        }
    }
}
