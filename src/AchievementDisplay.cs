/*
 * Display object for one achievement, with highlighting turned off by an empty override.
 */
using UnityEngine;
using NorbeVex;
using DG.Tweening;

public class AchievementDisplay : InteractiveObject
{
    //具体是哪个成就
    public AchievementType achievement;
    protected override void Init()
    {
        base.Init();
    }
    protected override void UpdateHighlight()
    {
    }
}
