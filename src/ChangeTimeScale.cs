/*
 * Sets Unity's global Time.timeScale, which scales all scaled-time updates game-wide.
 */
using UnityEngine;

public class ChangeTimeScale : MonoBehaviour {

    public void TimeScale(float value) {
        Time.timeScale = value;
    }
}
