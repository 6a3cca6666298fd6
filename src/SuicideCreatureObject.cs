/*
 * Base for creatures that tween toward a point, then destroy themselves and run the caller's
 * callback.
 */
using DG.Tweening;
using UnityEngine;

public class SuicideCreatureObject : CreatureObject
{
    public virtual void Suicide(Vector3 targetPos, float duration, System.Action callback)
    {
        body2D.DOMove(targetPos, duration).OnComplete(() =>
        {
            DestroySelf();
            callback.Invoke();
        });
    }

    public virtual void DestroySelf()
    {
        Suicide();
    }
}
