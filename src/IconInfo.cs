/*
 * Holds the result of a button-icon lookup: the short hardware name, the mapped element id and
 * name, and the loaded sprite. RewiredActionIcon treats a buttonIndex of -1 as "not found".
 */
using UnityEngine;

public class IconInfo {
    
    // 依照解析，Script 进行摆图渲染的参数
    public string hardwareName;
    public int buttonIndex;
    public string buttonName;

    public Sprite sprite;

    public IconInfo(string hardwareName, int buttonIndex, string buttonName, Sprite sprite) {
        this.hardwareName = hardwareName;
        this.buttonIndex = buttonIndex;
        this.buttonName = buttonName;
        this.sprite = sprite;
    }

    public bool IsSwitchJoyAndAttack { get; set; }
}
