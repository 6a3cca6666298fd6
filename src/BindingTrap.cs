using Mirror;
using System.Collections;
using UnityEngine;

/// <summary>
/// 束缚陷阱
/// A trap that closes on the first living player to touch it: the player gets BuffBindingTrap,
/// which holds them at BindingPos until they break free by pressing blockTime times. The trap
/// disappears when the player is released, or after lifeTime seconds if nobody steps in. Only the
/// server reacts to contacts.
/// </summary>
public class BindingTrap : NetworkBehaviour
{
    /// <summary>
    /// Presses needed to break free.
    /// </summary>
    public float blockTime = 5;
    /// <summary>
    /// Seconds an untouched trap waits before it disappears; 0 keeps it.
    /// </summary>
    public float lifeTime = 10;
    /// <summary>
    /// Seconds the closing-down animation plays before the trap is removed.
    /// </summary>
    public float deadDuration = 0.5f;
    /// <summary>
    /// Where a caught player is held, relative to the trap.
    /// </summary>
    public Vector3 bindingOffset;

    private Animator animator;
    private bool isTrapped;
    private bool isDead;
    private float timer;

    /// <summary>
    /// The point a caught player is pulled to.
    /// </summary>
    public Vector3 BindingPos
    {
        get { return transform.position + bindingOffset; }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // A pooled trap comes back open and with a new countdown.
        isTrapped = false;
        isDead = false;
        timer = 0;
    }

    private void Update()
    {
        if (!NetworkServer.active || isTrapped || isDead || lifeTime <= 0)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer > lifeTime)
        {
            Dead();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!NetworkServer.active || isTrapped || isDead)
        {
            return;
        }
        var player = other.GetComponentInParent<PlayerObject>();
        // The binding buff needs a player controller to count the presses.
        if (player == null || !player.isAlive || player.GetComponent<PlayerController>() == null)
        {
            return;
        }
        // The buff's cast closes the trap; a player already bound merges it away and the trap
        // stays open for someone else.
        player.AddBuff(new BuffBindingTrap(this, blockTime));
    }

    /// <summary>
    /// Closes the trap on its victim.
    /// </summary>
    public void Trap()
    {
        isTrapped = true;
        RpcPlay("Trap");
    }

    /// <summary>
    /// Opens and removes the trap. Later calls do nothing.
    /// </summary>
    public void Dead()
    {
        if (isDead)
        {
            return;
        }
        isDead = true;
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (NetworkServer.active)
        {
            RpcPlay("Dead");
        }
        StartCoroutine(DeadCoroutine());
    }

    private IEnumerator DeadCoroutine()
    {
        yield return new WaitForSeconds(deadDuration);
        if (NetworkServer.active)
        {
            NetworkServer.UnSpawn(gameObject);
        }
        gameObject.SetActive(false);
    }

    [ClientRpc]
    private void RpcPlay(string trigger)
    {
        if (animator != null)
        {
            animator.SetTrigger(trigger);
        }
    }
}
