/*
 * Opens the detail popup for an enemy; the name term is the key and the info term is the key plus
 * "_info".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Spine.Unity;
using DG.Tweening;
using NorbeVex;

public class UIManualInfoDetailEnemy : UIManualInfoDetail {
    public List<SkeletonGraphic> spines;

    public void Setup(string key) {
        Open();
        nameText.Term = key;
        infoText.Term = key + "_info";
    }
}
