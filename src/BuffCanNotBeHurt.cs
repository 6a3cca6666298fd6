/*
 * Makes the target unable to be hurt for the given duration, holding that state under a key made
 * for this instance and releasing it with the same key when the buff is removed.
 */
using UnityEngine;

public class BuffCanNotBeHurt : Buff
{
    private string key;

    public BuffCanNotBeHurt(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Keeps whichever is longer, the time left or the new duration; with duration 5 and 3 seconds
    /// passed, 2 are left, so a new 4 wins, while a new 1 leaves 2.
    /// </summary>
    public override void Merge(Buff sameBuff)
    {
        base.Merge(sameBuff);
        // 根据剩下的时间和新来的时间长短，判断哪个时间更长
        duration = sameBuff.duration > duration - durationTimer ? sameBuff.duration : duration - durationTimer;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // A random suffix gives each instance its own key, so the release on removal matches only
        // the hold made here.
        key = "BuffCanNotBeHurt" + Random.Range(0, int.MaxValue);
        target.SetCanNotBeHurt(key);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.SetCanBeHurt(key);
    }
}
