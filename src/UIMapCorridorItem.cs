/*
 * Shows one corridor on the level map: Init stores the corridor, turns up-down corridors a quarter
 * turn, then UpdateInfo sets visibility and the frame.
 */
using UnityEngine;

public class UIMapCorridorItem : MonoBehaviour
{
    public GameObject noPassFrame;
    public GameObject passedFrame;
    
    public Corridor corridor;
    
    public void Init(Corridor corridor)
    {
        this.corridor = corridor;

        if (corridor.dir == CorridorDirection.UpDown)
        {
            GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, 90);
        }
        
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // Visible once this corridor or the whole map is explored; one frame stays on, passedFrame
        // when the corridor has been loaded.
        gameObject.SetActive(corridor.HadExplored || LevelMap.HadExplored);
        passedFrame.SetActive(false);
        noPassFrame.SetActive(false);
        
        if (corridor.HadLoad)
        {
            passedFrame.SetActive(true);
        }
        else
        {
            noPassFrame.SetActive(true);
        }
    }
}
