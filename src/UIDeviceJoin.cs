/*
 * Shows a join slot's state for one input device: enabling resets it to waiting with both device
 * icons, and Ready switches to the ready image and keeps only the keyboard or the joystick icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using NorbeVex;

public class UIDeviceJoin : MonoBehaviour
{
    public Image wait;
    public Image ready;
    public Image keyboard;
    public Image joystick;

    private void OnEnable()
    {
        wait.gameObject.SetActive(true);
        ready.gameObject.SetActive(false);
        keyboard.gameObject.SetActive(true);
        joystick.gameObject.SetActive(true);
    }

    public void Ready(bool isKeyborad = false)
    {
        wait.gameObject.SetActive(false);
        ready.gameObject.SetActive(true);
        if (isKeyborad)
        {
            keyboard.gameObject.SetActive(true);
            joystick.gameObject.SetActive(false);

        }
        else
        {
            keyboard.gameObject.SetActive(false);
            joystick.gameObject.SetActive(true);
        }
    }
}
