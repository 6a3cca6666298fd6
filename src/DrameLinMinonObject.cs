/*
 * Base for boss minions that leave at the end of a turn. TurnEnd disables behaviour, runs the
 * subclass's TurnEndShow, removes the minion through TryDead(false) and then invokes the optional
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public abstract class DrameLinMinonObject : CreatureObject
{
    public Transform aimPivot;

    public override bool IsBoss { get { return true; } }

    public void TurnEnd(Action callback = null)
    {
        StartCoroutine(TurnEndCoroutine(callback));
    }

    protected IEnumerator TurnEndCoroutine(Action callback = null)
    {
        if (behavior != null)
        {
            behavior.enabled = false;
        }
        yield return StartCoroutine(TurnEndShow());
        TryDead(false);
        callback?.Invoke();
    }

    protected abstract IEnumerator TurnEndShow();

    /// <summary>
    /// Death plays no visual effect. After one frame it runs AfterDead, hides the object and
    /// unspawns it.
    /// </summary>
    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        yield return null;
        AfterDead(isKilled);
        gameObject.SetActive(false);
        NetworkServer.UnSpawn(gameObject);
    }

    /// <summary>
    /// Faces the sprite toward the target and places aimPivot 1.5 units from the center in that
    /// direction.
    /// </summary>
    public void UpdateAimPivot(Vector3 targetPos)
    {
        var dir = targetPos - Center.position;
        FlipX(dir);
        Vector3 resultPos = Vector3.right;
        var an = Quaternion.FromToRotation(Vector3.right, dir);
        if (aimPivot != null)
        {
            aimPivot.position = Center.position + an * resultPos * 1.5f;
        }
    }

    /// <summary>
    /// A request with isKilled true returns false without dying. Any other request is forwarded to
    /// the base with isKilled false.
    /// </summary>
    public override bool TryDead(bool isKilled = false)
    {
        if (isKilled)
        {
            return false;
        }
        return base.TryDead(false);
    }

    protected override GameObject AddFXFunction(string key)
    {
        var FX = base.AddFXFunction(key);
        // Every effect attached through this hook is doubled in scale.
        FX.transform.localScale = Vector3.one * 2;
        return FX;
    }
}
