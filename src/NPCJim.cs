/*
 * Makes the NPC say a random sold-out line instead of its base conversation while IsSoldOut is
 * set.
 */
using DG.Tweening;
using I2.Loc;
using Mirror;
using Pathfinding;
using Rewired;
using NorbeVex;
using Spine.Unity;
using System;
using UnityEngine;

public class NPCJim : NPC
{
    [TermsPopup]
    public string[] soldOutConversationList;
    public bool IsSoldOut { get; set; }

    public override void Say() {
        if(IsSoldOut) {
            SoldSay();
        }
        else {
            base.Say();
        }
    }

    public void SoldSay() {
        // Integer Random.Range leaves out the upper bound, so with three lines the index is 0, 1
        // or 2.
        int index = UnityEngine.Random.Range(0, soldOutConversationList.Length);
        ShowBubble(soldOutConversationList[index], true);
    }
}
