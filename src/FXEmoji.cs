/*
 * Places one emoji of a row above its owner, alternating left and right of the centre.
 */
using Mirror;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FXEmoji : MonoBehaviour
{
    public GameObject emoji;
    public int priority;

    public void SetPos(int index, int count)
    {
        // Odd indices go right and even ones left: index 0, 1, 2, 3, 4 give 0, 1, -1, 2, -2, and
        // an even count shifts everything by -0.5, so two emojis sit at -0.5 and 0.5.
        float offset = index % 2 == 0 ? -index / 2 : (index + 1) / 2f;
        if(count % 2 == 0)
        {
            offset -= 0.5f;
        }
        // Each slot is 0.6 units wide, and the row sits 1.5 units up.
        emoji.transform.localPosition = Vector3.up * 1.5f + offset * 0.6f * Vector3.right;
    }
}
