/*
 * A player character that adds nothing to PlayerObject and takes all of its behaviour from the
 * base class.
 */
using UnityEngine;

public class EmyPlayerObject : PlayerObject
{

}
