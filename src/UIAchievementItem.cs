/*
 * One achievement cell: it keeps its define and, on each refresh, asks the achievement manager
 * whether it is finished, loading the achievement's own sprite from resources when it is. An
 * unfinished cell keeps whatever sprite it already has.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NorbeVex;

public class UIAchievementItem : MonoBehaviour
{
    public Image image;
    [HideInInspector]
    public AchievementDefine define;
    [HideInInspector]
    public bool isFinished;

    public void Setup(AchievementDefine define)
    {
        this.define = define;
        UpdateData();
    }

    public void UpdateData()
    {
        // Guards refreshes that arrive before Setup has assigned a define.
        if (define == null)
        {
            return;
        }
        string key = define.AchievementType.ToString();
        
        AchievementManager manager = GameManager.GetManager<AchievementManager>();
        isFinished = manager.GetAchievement(define.AchievementType);
        
        if (isFinished)
        {
            image.sprite = Resources.Load<Sprite>("Textures/Achievements/"+ key);
        }
    }
}
