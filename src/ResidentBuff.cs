/*
 * Base for buffs that stay until removed: Update does nothing, so they never run out over time.
 */
using Mirror;
using UnityEngine;

public class ResidentBuff : Buff
{
    public ResidentBuff()
    {
        // The ID is the current millisecond (0 to 999) plus a random 0 to 99,999, giving values
        // from 0 to 100,998.
        ID = System.DateTime.Now.Millisecond + Random.Range(0, 100000);
    }

    public override void Update(float time) { }
}
