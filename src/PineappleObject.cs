/*
 * Runs a shielded enemy whose damage collider starts off and whose shield collider starts on.
 * ActiveDamage toggles the damage collider on clients through an RPC. FlipX faces the target if
 * there is one and otherwise the given direction, then pushes the facing state to clients; a
 * stunned creature does not turn. On death both colliders are disabled and each drop prefab is
 * launched in a random direction before the base death effect runs.
 */
using System.Collections;

using UnityEngine;
using Spine;
using Spine.Unity.AttachmentTools;
using Spine.Unity;
using Mirror;
using NorbeVex;

public class PineappleObject : CreatureObject
{
    public Collider2D DamageCollider;
    public Collider2D shieldCollider;

    public GameObject[] dropObjects;

    public override void Init(int? id = null)
    {
        base.Init(id);

        ActiveDamage(false);
        shieldCollider.gameObject.SetActive(true);
    }

    public void ActiveDamage(bool value)
    {
        RpcActiveDamage(value);
    }

    [ClientRpc]
    void RpcActiveDamage(bool value)
    {
        DamageCollider.gameObject.SetActive(value);
    }

    public override void FlipX(Vector2 direction)
    {
        if (isStun) return;
        if (target != null)
        {
            direction = ((Vector2)target.position - (Vector2)transform.position);
        }

        // An x component of exactly zero keeps the previous facing, but the RPC below still sends
        // it.
        if (direction.x < 0)
        {
            isFlipX = true;
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else if (direction.x > 0)
        {
            isFlipX = false;
            transform.rotation = Quaternion.identity;
        }

        RpcUpdateBatchQueue(isFlipX);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        ActiveDamage(false);
        shieldCollider.gameObject.SetActive(false);

        foreach (var item in dropObjects)
        {
            var fragment = Instantiate(item);
            fragment.transform.position = transform.position;
            // Rotates the right vector by a random angle, so 90 degrees sends the fragment
            // straight up.
            var newDirection = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right;
            fragment.GetComponent<DropObject>().SetDirection(newDirection, GetComponent<Renderer>().sortingOrder);
        }
        yield return StartCoroutine(base.ShowDeadFX(isKilled));
    }
}
