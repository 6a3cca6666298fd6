/*
 * Room button that shows a line of info; IsReady tells whether a room is currently shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILANJoinRoomInfo : SCButton
{
    public bool IsReady { get; protected set; }
    public Text infoText;

    public void SetupRoom(string info) {
        IsReady = true;
        infoText.text = info;
    }

    public void ResetRoom() {
        IsReady = false;
        infoText.text = "";
    }
}
