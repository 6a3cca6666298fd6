/*
 * Switches a remapping field between its normal look and an image-only look. The image-only look
 * applies when the field's actionId is 12 and PlatformManager reports its controller as a left or
 * right Joy. While the image is shown, the field's CustomButton is disabled. Awake caches the
 * sibling components that LateUpdate reads.
 */
using Rewired.UI.ControlMapper;
using NorbeVex;
using UnityEngine;

public class ButtonSwitchJoyAttack : MonoBehaviour
{
    public GameObject bgObject;
    public GameObject textObject;
    public GameObject imageObject;

    private Rewired.Controller lastController;
    private InputFieldInfo info;
    private CustomButton customButton;

    private void Awake()
    {
        info = GetComponent<InputFieldInfo>();
        customButton = GetComponent<CustomButton>();
    }

    private void LateUpdate()
    {
        Rewired.Controller controller = Rewired.ReInput.controllers.GetController(info.controllerType, info.controllerId);
        // Visibility is only re-evaluated when the looked-up controller changes, so a frame with
        // the same controller costs one lookup.
        if (controller != lastController)
        {
            lastController = controller;
            bool isJoyLeftOrRight = controller != null && info.actionId == 12 &&
                GameManager.GetManager<PlatformManager>().IsJoyLeftOrRight(controller);
            bgObject.SetActive(!isJoyLeftOrRight);
            textObject.SetActive(!isJoyLeftOrRight);
            imageObject.SetActive(isJoyLeftOrRight);
            customButton.enabled = !isJoyLeftOrRight;
        }
    }
}
