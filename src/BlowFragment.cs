/*
 * A DropObject whose collider is off from SetDirection until the drop ends, so it has no
 * collisions while flying and gets them back once it lands.
 */
using Mirror;
using UnityEngine;

public class BlowFragment : DropObject
{
    public override void SetDirection(Vector3 direction)
    {
        base.SetDirection(direction);
        GetComponent<Collider2D>().enabled = false;
    }

    protected override void End()
    {
        base.End();
        GetComponent<Collider2D>().enabled = true;
    }
}
