/*
 * When this component starts, sends message to target by name; no error occurs if nothing receives
 * it.
 */
using UnityEngine;

public class TimelineActionMessage : MonoBehaviour
{
    public GameObject target;
    public string message;

    private void Start()
    {
        target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
    }
}
