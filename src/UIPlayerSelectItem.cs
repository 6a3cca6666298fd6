/*
 * One selectable character tile. Highlight plays the tile's Spine intro into a looping selected
 * idle and shows the outline for player 0 or 1. CancelHighlight returns the spines to a looping
 * rest and hides both outlines. Pick and CancelPick toggle the ready marker, and SetValue tints
 * and freezes the spines of locked characters.
 */
using Spine.Unity;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerSelectItem : MonoBehaviour {
    public Character character;
    public GameObject[] outlines;
    public GameObject ready;

    public GameObject npc;

    private SkeletonGraphic[] spines;

    void Awake() {
        spines = GetComponentsInChildren<SkeletonGraphic>();
    }

    public void Highlight(int playerIndex) {
        foreach (SkeletonGraphic spine in spines) {
            if (spine.AnimationState != null) {
                // If the tile has an intro, it plays once and select_idle is queued to loop after
                // it; without one, select_idle loops at once. Spines without an animation state
                // are skipped.
                Spine.Animation animation = spine.AnimationState.Data.SkeletonData.FindAnimation("into_select_idle");
                Spine.TrackEntry trackEntry = null;
                if (animation != null) {
                    trackEntry = spine.AnimationState.SetAnimation(0, animation, false);
                }
                animation = spine.AnimationState.Data.SkeletonData.FindAnimation("select_idle");
                if (animation != null) {
                    if (trackEntry == null) {
                        spine.AnimationState.SetAnimation(0, animation, true);
                    } else {
                        spine.AnimationState.AddAnimation(0, animation, true, 0);
                    }
                }
            }
        }
        //Outline
        outlines[0].SetActive(false);
        // Only outlines 0 and 1 are cleared; playerIndex chooses which one to show.
        outlines[1].SetActive(false);
        outlines[playerIndex].SetActive(true);
    }

    public void CancelHighlight() {
        // fix error where spines is null when logging out to start menu
        if (spines == null) spines = GetComponentsInChildren<SkeletonGraphic>();

        foreach (SkeletonGraphic spine in spines) {
            if (spine.AnimationState != null) {
                Spine.Animation animation = spine.AnimationState.Data.SkeletonData.FindAnimation("rest");
                if (animation != null)
                    spine.AnimationState.SetAnimation(0, animation, true);
            }
        }

        //Outline
        outlines[0].SetActive(false);
        outlines[1].SetActive(false);
    }

    public void Pick() {
        ready.SetActive(true);
    }

    public void CancelPick() {
        ready.SetActive(false);
    }

    public void SetValue(bool value) {
        foreach (SkeletonGraphic spine in spines) {
            // Locked tiles get a dark grey tint and timeScale 0, which stops their animation;
            // unlocked tiles return to white at normal speed.
            spine.color = value ? new Color(1, 1, 1) : new Color(0.1f, 0.1f, 0.1f);
            spine.timeScale = value ? 1 : 0;
        }
    }
}
