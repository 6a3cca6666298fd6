/*
 * Base for talents; each gets an ID from the current millisecond plus a random 0–99999.
 */
using UnityEngine;

public class TalentBuff :Buff {

    public TalentBuff()
    {
        this.ID = System.DateTime.Now.Millisecond + Random.Range(0, 100000);
    }
}
