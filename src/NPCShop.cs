/*
 * Shows one randomly chosen advert from adList in a speech bubble; an empty list shows nothing.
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

public class NPCShop : NPC
{
    [TermsPopup]
    public string[] adList;

    public void SayAD() {
        if (adList.Length == 0) {
            return;
        }

        int index = UnityEngine.Random.Range(0, adList.Length);
        ShowBubble(adList[index], true);
    }
}
