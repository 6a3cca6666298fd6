/*
 * Defines no fields and no Unity callbacks, so attaching it has no effect at runtime.
 */
using UnityEngine;

public class SwitchPad : MonoBehaviour {


}
