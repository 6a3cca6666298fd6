/*
 * A leader sugar apple that grows by 0.3 on each hit and shrinks by 0.5 per second. Its scale
 * eases toward the target, and its explosion radius stays at four times that target. Init pushes
 * the target down to the minimum of 1.
 */
using UnityEngine;



public class SugarappleLeaderObject : SugarappleObject
{
    public float maxScale;

    float targetScale = 1;

    public override void Init(int? id = null)
    {
        base.Init(id);

        ChangeScale(-100);
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);

        ChangeScale(0.3f);
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        transform.localScale = Vector3.Lerp(transform.localScale, targetScale * Vector3.one, 4 * Time.deltaTime);
        ChangeScale(-0.5f * Time.deltaTime);
    }

    public void ChangeScale(float addScale)
    {
        if (spine.state.GetCurrent(0).Animation.Name == "attack") return;
        // Skipped while the attack animation plays on track 0. Example: from 1, three hits give
        // 1.9 and a radius of 7.6, if maxScale allows.
        targetScale = Mathf.Clamp(targetScale + addScale, 1, maxScale);
        explosion.radius = 4 * targetScale;
    }
}
