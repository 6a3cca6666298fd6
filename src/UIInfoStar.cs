/*
 * Shows the hard-mode degree as stars each time the panel is enabled. Below 10 it lights that many
 * small stars, so 3 lights stars 0–2. At 10 or more only the big star shows. At 0 the whole group
 * is hidden.
 */
using UnityEngine;
using NorbeVex;

public class UIInfoStar : MonoBehaviour
{
    public GameObject starGO;
    public GameObject[] stars;
    public GameObject bigStar;

    private void OnEnable()
    {
        int star = GameManager.GetManager<LogicManager>().HardModeDegree;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < star && star < 10);
        }
        bigStar.SetActive(star >= 10);
        starGO.SetActive(star != 0);
    }
}
