using UnityEngine;
using TMPro;
using UnityEngine.UI;
using NorbeVex;

/// <summary>
/// Fills the game summary panel each time it is enabled, using run statistics from StatisticManager
/// and the current level type. The road bar width, the position marker and the icon tint all grow
/// with the level number.
/// </summary>
public class UIInfoGame : MonoBehaviour
{
    public GameObject frame;
    public TextMeshProUGUI timeText;
    public Text killText;
    public Text coreText;
    public RectTransform roadIn;
    public Vector3 roadSize;
    public RectTransform posSign;
    public Vector3 posSize;
    public Image[] icons;

    private void OnEnable()
    {
        float timeSum = 0f;
        int kill = 0;
        int coreSum = 0;
        int distanceSum = 0;
        GameManager.GetManager<StatisticManager>().GetOnceData(ref timeSum, ref kill, ref coreSum, ref distanceSum);
        timeText.text = GlobalFunction.TimeToStringSpecial(timeSum);
        killText.text = kill.ToString();
        // coreText is filled with distanceSum, not coreSum.
        coreText.text = distanceSum.ToString();

        LevelCategory level = GameManager.GetManager<LevelManager>().LevelType;
        Vector2 newSize = roadIn.sizeDelta;
        // Width is roadSize.x plus roadSize.y for each level, capped at roadSize.z, with negative
        // levels treated as 0. With (100, 50, 300) and level 2, the width is 200.
        newSize.x = Mathf.Min(roadSize.x + roadSize.y * Mathf.Max(0, (int)level), roadSize.z);
        roadIn.sizeDelta = newSize;

        Vector2 pos = posSign.anchoredPosition;
        pos.x = Mathf.Min(posSize.x + posSize.y * Mathf.Max(0, (int)level), posSize.z);
        posSign.anchoredPosition = pos;

        for (int i = 0; i < icons.Length; i++)
        {
            // Icons up to and including the level index are white and later ones grey, so icon 0
            // is always white.
            icons[i].color = i <= Mathf.Max(0, (int)level) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1);
        }
    }

    public void ShowFrame(bool value)
    {
        frame.SetActive(value);
    }
}
