/*
 * Declares a component with no members, so adding it to a GameObject does nothing by itself.
 */
using UnityEngine;

public class ThroughObject : MonoBehaviour
{

}
