/*
 * Base class for an effect on a CreatureObject. OnCast checks IsBuffValid, binds the target and
 * shows the effect. Update adds elapsed time and removes the buff once a positive duration has
 * passed, and Merge restarts that timer. OnRemove runs OnRemoveInside before clearing target. The
 * remaining hooks pass values through unchanged for subclasses to override.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 所有Buff基类
/// </summary>
public class Buff {
    public int ID;
    public int Priority {
        get;
        protected set;
    }

    public bool isUnique;
    public CreatureObject target;
    public float duration;
    protected float durationTimer;
    /// <summary>
    /// The fraction of the duration still left: with duration 4 and 1 second elapsed, it gives
    /// 0.75. It is 0 when duration is 0.
    /// </summary>
    public float DurationRatio => duration != 0 ? 1f - durationTimer / duration : 0f;

    protected string fxName;
    protected GameObject fx;

    public virtual void Merge(Buff sameBuff) {
        durationTimer = 0;
    }

    public virtual void Update(float time) {
        durationTimer += time;
        // A duration of 0 or less never expires by time; such buffs must be removed some other
        // way.
        if (duration > 0 && durationTimer >= duration) {
            target.RemoveBuff(this);
        }
    }

    protected virtual bool IsBuffValid(CreatureObject target) {
        return true;
    }

    public virtual bool OnCast(CreatureObject target) {
        if (!IsBuffValid(target)) {
            return false;
        }
        this.target = target;
        ShowFX();
        return true;
    }


    public void OnRemove() {
        OnRemoveInside();
        target = null;
    }

    public virtual void OnRemoveInside() {
        HideFX();
    }

    public virtual void OnAttack(AttackInfo info) { }


    public virtual float OnDamage(DamageInfo dmgInfo) {
        return dmgInfo.damage;
    }

    public virtual void OnHurt(DamageInfo dmgInfo) { }

    public virtual float OnHpMaxChange(float original, float target) {
        return target;
    }

    public virtual float OnHpChange(float original, float target) {
        return target;
    }

    public virtual float OnShieldChange(float original, float target) { return target; }

    public virtual void OnAddWeapon(Weapon weapon) { }
    public virtual void OnDropWeapon(Weapon weapon) { }

    public virtual void OnLoadRobot(RobotObject robot) { }

    public virtual void OnUnloadRobot() { }

    public virtual void BeforeKilled() { }

    public virtual void AfterKilled() { }

    protected virtual void ShowFX() {
        if (fxName == null) {
            return;
        }
        target.AddFX(fxName);
    }

    protected virtual void HideFX() {
        if (fxName == null) {
            return;
        }
        target.RemoveFX(fxName);
    }

    #region Serialize/Deserialize

    protected virtual object[] GetSerializeVarArray() {
        return new object[] { };
    }

    /// <summary>
    /// Joins GetSerializeVarArray's values with commas after ToString(), which for a class that
    /// does not override it is the type name. For example, values 3 and 1.5 give "Name(3,1.5)".
    /// Deserialize leaves parsing to BuffCreater.
    /// </summary>
    public JSONNode Serialize() {
        string varStr = "";
        object[] varArray = GetSerializeVarArray();
        if (varArray.Length != 0)
            varStr += varArray[0].ToString();
        for (int i = 1; i < varArray.Length; i++)
            varStr += "," + varArray[i].ToString();
        return ToString() + "(" + varStr + ")";
    }

    public static Buff Deserialize(JSONNode json) {
        return BuffCreater.GetBuff<Buff>(json);
    }

    #endregion
}
