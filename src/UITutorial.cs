/*
 * Tutorial overlay that shows the gamepad version when player 0's last active controller is a
 * joystick, and the keyboard version otherwise, including when no controller is known. It hides
 * itself on any key or controller button press, or when any player's UIVertical axis passes 0.3 in
 * either direction.
 */
using UnityEngine;
using Rewired;

public class UITutorial : MonoBehaviour
{
    public GameObject gamepadTutorial;
    public GameObject keyboardTutorial;

    private void OnEnable()
    {
        gamepadTutorial.SetActive(false);
        keyboardTutorial.SetActive(false);

        var player = ReInput.players.GetPlayer(0);
        var controller= player.controllers.GetLastActiveController();
        if (controller != null && controller.type == ControllerType.Joystick)
        {
            gamepadTutorial.SetActive(true);
        }
        else
        {
            keyboardTutorial.SetActive(true);
        }
    }

    void Update()
    {
        if (Input.anyKeyDown || ReInput.controllers.GetAnyButtonDown())
        {
            this.gameObject.SetActive(false);
        }

        var players = ReInput.players.Players;

        for (int i = 0; i < players.Count; i++)
        {
            if (Mathf.Abs(ReInput.players.GetPlayer(i).GetAxis("UIVertical") ) > 0.3)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
