/*
 * Display settings tab derived from UISettingCategory; its Awake is empty.
 */
using UnityEngine;

public class UISettingCategory_Display : UISettingCategory
{
    private void Awake()
    {
    }
}
