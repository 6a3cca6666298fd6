/*
 * Starts hidden and swaps the ending object for the result board when its SkipTip child reports a
 * skip.
 */
using UnityEngine;

public class EndingSkip : MonoBehaviour
{
    public GameObject ending;
    public GameObject resultBoard;

    void Awake()
    {
        this.gameObject.SetActive(false);
        // Passing true finds the SkipTip even though this object was just deactivated.
        GetComponentInChildren<SkipTip>(true).OnSkip += ()=> {
            ending.SetActive(false);
            resultBoard.SetActive(true);
        };
    }
}
