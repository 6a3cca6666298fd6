/*
 * Drives a talent-upgrade prompt through its Animator by state name. Showing it either plays the
 * max-level animation or fills in the next level's localized description, core cost and level
 * sprite and plays the selectable animation. Hiding picks the disappear animation that matches the
 * current state, and separate calls play the training and not-enough-core animations. Every switch
 * is a CrossFade with zero duration, which jumps straight to the state.
 */
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIBodyIncreaser : MonoBehaviour
{
    public Text coreCostTexts;
    public Localize describeTexts;
    public Localize completeTexts;
    public Image[] levelImages;
    
    
    private Animator uiAnimator;

    void Awake()
    {
        uiAnimator = GetComponent<Animator>();
    }

    public void UIShow(PlayerObject target, bool isMaxLevel)
    {
        if (isMaxLevel)
        {
            // The max-level animation is started only when neither it nor its idle state is
            // already playing on layer 0, so repeated calls don't restart it.
            if (!uiAnimator.GetCurrentAnimatorStateInfo(0).IsName("levelMAX_idle")
                && !uiAnimator.GetCurrentAnimatorStateInfo(0).IsName("levelMAX"))
            {
                uiAnimator.CrossFade("levelMAX", 0f);
            }
        }
        else
        {
            DataManager manager = GameManager.GetManager<DataManager>();
            // The prompt describes the next level, so a talentLevel of 2 looks up the info, cost
            // and sprite for grade 3.
            int grade = target.talentLevel + 1;

            // As with max level, the selectable animation is not restarted while it or its idle
            // state is already playing.
            if (!uiAnimator.GetCurrentAnimatorStateInfo(0).IsName("enable_idle")
                && !uiAnimator.GetCurrentAnimatorStateInfo(0).IsName("enable_select"))
            {
                uiAnimator.CrossFade("enable_select", 0f);
            }

            // Both text fields get the same localization term.
            completeTexts.Term = describeTexts.Term = manager.GetTalentInfo(target.key, grade);

            int cost = manager.GetTalentCost(target.key, grade); 
            coreCostTexts.text = cost.ToString();

            // Every level image gets the same grade sprite, and SetNativeSize resizes each one to
            // that sprite's size.
            Sprite levelSprite = Resources.Load<Sprite>("Textures/PlayerLevel/player_lv_" + grade);
            foreach (Image image in levelImages)
            {
                image.sprite = levelSprite;
                image.SetNativeSize();
            }
        }
    }

    public void UIHide()
    {
        // Hiding is skipped while the Animator is inactive or disabled; a state outside those
        // listed below is left playing.
        if (uiAnimator.isActiveAndEnabled)
        {
            var state = uiAnimator.GetCurrentAnimatorStateInfo(0);
            if (state.IsName("levelMAX_idle") || state.IsName("levelMAX"))
            {
                uiAnimator.CrossFade("levelMAX_to_disappear", 0f);
            }
            else if (state.IsName("enable_idle") || state.IsName("enable_select") || state.IsName("no_enough_core"))
            {
                uiAnimator.CrossFade("to_disappear", 0f);
            }
        }
        
    }

    /// <summary>
    /// Maps each training phase to its animation state; any other value changes nothing.
    /// </summary>
    public void SetTraingAnimation(TrainState state)
    {
        switch (state)
        {
            case TrainState.Select:
                uiAnimator.CrossFade("select_to_training", 0f);
                break;
            case TrainState.Training:
                uiAnimator.CrossFade("in_training", 0f);
                break;
            case TrainState.Complete:
                uiAnimator.CrossFade("training_end", 0f);
                break;
        }
    }

    public void CoreNotEnough()
    {
        uiAnimator.CrossFade("no_enough_core", 0f);
    }
    
    public enum TrainState
    {
        Select, Training, Complete
    }
}
