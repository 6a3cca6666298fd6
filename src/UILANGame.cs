/*
 * Runs the LAN menu with two buttons, host (0) and join (1), each of which opens its panel.
 * Whenever the menu comes back, including at Init, any running Mirror host or client is stopped
 * and the first button is selected. Both panels return through their OnBack events. Mouse and
 * keyboard selection share the index and OnUISubmit. Cancel goes back to the basement.
 */
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;
using Mirror;
using Mirror.Websocket;
using System.Net;
using System.Net.Sockets;
using UnityEngine.UI;

public class UILANGame : UIBase
{
    public List<SCButton> buttons;
    public RectTransform menuPanel;
    public UILANHost hostPanel;
    public UILANJoin joinPanel;
    public Button backButton;
    private int index;

    /// <summary>
    /// Both conversions return their input unchanged, so a code is the IP text itself.
    /// </summary>
    public static string IpToCode(string ip)
    {
        return ip;
    }

    public static string CodeToIp(string code)
    {
        return code;
    }

    // get local IPv4 address. if not found, returns empty.
    public static string GetLocalIpCode()
    {
        try
        {
            string ip = "";
            // Keeps the last IPv4 address found unless one starting with 192.168 appears, which is
            // taken at once. Any exception from the DNS lookup yields an empty string.
            foreach (var ipap in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ipap.AddressFamily == AddressFamily.InterNetwork)
                {
                    ip = ipap.ToString();
                    if (ip.StartsWith("192.168"))
                        break;
                }
            }
            return IpToCode(ip);
        }
        catch
        {
            return "";
        }
    }

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < buttons.Count; i++)
        {
            // The local copy gives each closure its own button. A click selects the button and
            // then submits, so the switch in OnUISubmit acts on the clicked entry.
            SCButton button = buttons[i];
            button.Index = i;
            button.OnClick += () => { OnSelect(button); OnUISubmit(); };
            button.OnEnter += () => { OnSelect(button); };
        }
        backButton.onClick.AddListener(() => { OnUICancel(); });

        OnMenuEnable();
        hostPanel.OnBack += () => { OnMenuEnable(); };
        joinPanel.OnBack += () => { OnMenuEnable(); };
        // A successful join brings up the host panel, which is where both roles end up.
        joinPanel.OnJoin += () => { hostPanel.gameObject.SetActive(true); };
    }

    private void OnMenuEnable()
    {
        // Clears any scene fade left over from a transition before the menu is shown again.
        SceneStorageManager.SharedInstance.GetComponent<SceneTransition>().ClearFading();

        if (NetworkServer.active)
        {
            NetworkManager.singleton.StopHost();
        }
        if (NetworkClient.active)
        {
            NetworkManager.singleton.StopClient();
        }

        menuPanel.gameObject.SetActive(true);
        hostPanel.gameObject.SetActive(false);
        joinPanel.gameObject.SetActive(false);
        OnSelect(0);
    }

    /// <summary>
    /// Both directions go through TimeControl, so held input steps at most once per allowed
    /// interval.
    /// </summary>
    public override void OnUIHorizontal(bool isPositive)
    {
        if (isPositive)
        {
            if (!TimeControl(true))
                return;
            OnSelect(index + 1);
        }
        else if(TimeControl(true))
        {
            OnSelect(index - 1);
        }
    }

    public void OnSelect(int newIndex)
    {
        // Clamped, so moving past either end keeps the end button selected.
        index = Mathf.Clamp(newIndex, 0, buttons.Count - 1);
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].SetHighlighted(i == index);
        }
    }

    /// <summary>
    /// Finds the button's position by reference. A button not in the list changes nothing.
    /// </summary>
    private void OnSelect(SCButton button)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if(buttons[i] == button)
            {
                OnSelect(i);
                break;
            }
        }
    }

    public override void OnUISubmit()
    {
        if (!TimeControl(true))
            return;

        buttons[index].Pressed();
        switch (index)
        {
            case 0:
                menuPanel.gameObject.SetActive(false);
                hostPanel.gameObject.SetActive(true);
                // The host panel is activated before SetupHost runs.
                hostPanel.SetupHost();
                break;
            case 1:
                menuPanel.gameObject.SetActive(false);
                joinPanel.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Leaving this menu always goes back to the basement.
    /// </summary>
    public override void OnUICancel()
    {
        GameManager.GetManager<LogicManager>().BackToBasement();
    }

}
