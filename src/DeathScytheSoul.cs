/*
 * Keeps the soul on its FollowRotate motion until it has existed over five seconds. It then looks
 * for the nearest living enemy within a radius of 8 and switches to moving as a Bullet with its
 * collider on, turning to face that enemy every frame. When the target dies, Back restores the
 * following state and restarts the timer, so a new search waits another five seconds. OnEnable
 * sets the same initial state, so a reused instance always starts out following.
 */
using UnityEngine;

public class DeathScytheSoul : MonoBehaviour
{
    [HideInInspector]
    public float lifeTimer;
    private FollowRotate followRotate;
    private Bullet bullet;
    private Collider2D colliderArea;
    private CreatureObject target;

    private void Awake()
    {
        followRotate = GetComponent<FollowRotate>();
        bullet = GetComponent<Bullet>();
        colliderArea = GetComponent<Collider2D>();
    }

    private void OnEnable()
    {
        followRotate.enabled = true;
        bullet.enabled = false;
        colliderArea.enabled = false;
        
        lifeTimer = 0;
        target = null;
    }

    protected void Update()
    {
        lifeTimer += Time.deltaTime;

        // A search runs only while no target is held; once one is set, the else branch steers
        // toward it instead.
        if (lifeTimer > 5 && target == null)
        {
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 8, 1 << LayerMask.NameToLayer("Enemy"));
            
            float minDistance = float.MaxValue;
            CreatureObject nearestEnemy = null;

            foreach (Collider2D collider in colliders)
            {
                CreatureObject creature = collider.GetComponentInParent<CreatureObject>();
                // Squared 2D distances are compared, with z dropped by the Vector2 cast. If no
                // collider qualifies, nearestEnemy stays null and the search repeats next frame.
                if (creature != null && creature.isAlive && ((Vector2)(creature.Center.position - transform.position)).sqrMagnitude < minDistance)
                {
                    minDistance = ((Vector2)(creature.Center.position - transform.position)).sqrMagnitude;
                    nearestEnemy = creature;
                }
            }

            if (nearestEnemy != null && nearestEnemy.isAlive)
            {
                followRotate.enabled = false;
                bullet.enabled = true;
                colliderArea.enabled = true;
                target = nearestEnemy;
            }
        }
        else if (target != null)
        {
            if (!target.isAlive)
            {
                Back();
            }
            else
            {
                // Turns the object so its local x axis (Vector3.right) points at the target's
                // center.
                transform.rotation = Quaternion.FromToRotation(Vector3.right, target.Center.position - transform.position);
            }
        }
    }

    private void Back()
    {
        // Mirrors OnEnable, including the timer reset, so seeking resumes only after five more
        // seconds.
        target = null;
        followRotate.enabled = true;
        bullet.enabled = false;
        colliderArea.enabled = false;
        
        lifeTimer = 0;
    }
}
