/*
 * Base for selectable list entries. Save, Reset, PreviousItem and NextItem do nothing unless
 * overridden. Highlight tints every highlightArray image yellow, and CancelHighlight restores them
 * to white.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GUIList : MonoBehaviour {
    public Text listText;
    public Image[] highlightArray;
    protected int index;

    public virtual void Save()
    {

    }

    public virtual void Reset()
    {

    }

    public virtual void Highlight()
    {
        foreach (var image in highlightArray)
        {
            image.color = new Color32(245, 255, 75, 255);
        }
    }

    public virtual void CancelHighlight()
    {
        foreach (var image in highlightArray)
        {
            image.color = new Color32(255, 255, 255, 255);
        }
    }

    public virtual void PreviousItem()
    {

    }

    public virtual void NextItem()
    {

    }
    
}
