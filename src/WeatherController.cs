/*
 * Tags its object "Weather" on Awake, then shows or hides it from the saved weather setting, using
 * the default when nothing is stored.
 */
using NorbeVex;
using UnityEngine;

public class WeatherController : MonoBehaviour
{
    void Awake()
    {
        gameObject.tag = "Weather";
        UpdateActive(NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_WEATHER, GlobalConstant.Setting_IsWeather_Default));
    }

    public void UpdateActive(bool value)
    {
        this.gameObject.SetActive(value);
    }
}
