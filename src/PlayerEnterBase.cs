/*
 * Abstract networked base whose subclasses supply a coroutine that guides players through a room
 * exit.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;

public abstract class PlayerEnterBase : NetworkBehaviour
{
    public abstract IEnumerator GuidePlayerCoroutine(RoomExit exit);
}
