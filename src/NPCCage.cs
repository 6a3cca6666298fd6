/*
 * Caged NPC that picks a random help or thanks term. Thanks bubbles skip auto-hide, so they stay
 * up when interactors leave.
 */
using UnityEngine;
using I2.Loc;

public class NPCCage : NPC
{
    [TermsPopup("")]
    public string[] helpList;

    [TermsPopup("")]
    public string[] thanksList;

    public void Help()
    {
        int index = Random.Range(0, helpList.Length);

        ShowBubble(helpList[index]);
    }

    public void Thanks()
    {
        int index = Random.Range(0, thanksList.Length);

        ShowBubble(thanksList[index], false);
    }
}
