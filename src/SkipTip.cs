/*
 * Shows a skip prompt for two seconds after any button press by any Rewired player. OnSkip fires
 * when UICancel is pressed while the prompt is visible, or when the prompt's button is clicked.
 * Each frame the prompt shows the UICancel icon, or the button name when no icon sprite exists.
 * Skip invokes OnSkip and then deactivates this object.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
public class SkipTip : MonoBehaviour
{
    public GameObject tipGameObject;
    public Image tipImage;
    public GameObject tipTextGameObject;
    public Text tipText;
    public GameObject phoneTip;

    public event Action OnSkip;
    /// <summary>
    /// Starts at float.MinValue so the prompt stays hidden until the first press.
    /// </summary>
    float lastTime = float.MinValue;

    void Awake() {
        // Requires an SCButton on tipGameObject.
        tipGameObject.GetComponent<SCButton>().OnClick += Skip;
        tipGameObject.SetActive(false);
    }

    void Update()
    {
        if (!ReInput.isReady) {
            return;
        }
        var allPlayers = ReInput.players.AllPlayers;

        // For example, a press at 10.0 s keeps the prompt up while Time.time is below 12.0 s.
        if (lastTime + 2f> Time.time) {
            IconInfo info = RewiredActionIcon.GetIconByAction("UICancel",-1);

            if (info.sprite == null) {
                tipText.text = info.buttonName;
                tipImage.gameObject.SetActive(false);
                tipTextGameObject.SetActive(true);
            }
            else {
                tipImage.sprite = info.sprite;
                tipImage.SetNativeSize();
                tipImage.gameObject.SetActive(true);
                tipTextGameObject.SetActive(false);
            }
            
            phoneTip.SetActive(false);
			tipGameObject.SetActive(true);

            foreach (Rewired.Player player in allPlayers)
            {
                if (player.GetButtonDown("UICancel"))
                {
                    Skip();
                    return;
                }
            }
        } else {
			tipGameObject.SetActive(false);
        }
        
        // The revealing press is recorded here, after the cancel check. It therefore cannot also
        // count as a skip, since GetButtonDown is true only on the frame of the press.
        foreach (Rewired.Player player in allPlayers)
        {
            if (player.GetAnyButtonDown()) {
				lastTime = Time.time;
            }
        }
    }

    void Skip()
    {
        OnSkip();
        this.gameObject.SetActive(false);
    }
}
