/*
 * Defines no fields and no Unity callbacks, so attaching it has no effect at runtime.
 */
using UnityEngine;
using I2.Loc;

public class ShaderHide : MonoBehaviour
{
    
}
