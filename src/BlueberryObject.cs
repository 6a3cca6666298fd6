/*
 * Lets this creature latch onto a player-controlled creature and later fall off. Snap stores the
 * target and offset and applies a slowing buff. UpdateMovement then uses the stored target and
 * offset to pin the berry each frame in place of normal movement. Drop clears the target and
 * tweens the berry away, and Dead clears the DynamicY target.
 */
using UnityEngine;
using NorbeVex;
using DG.Tweening;

public class BlueberryObject : CreatureObject
{
    public float snapSlowValue = -50;
    public float blockThreshold = 3;
    Transform snapTarget;
    Vector3 offset;
    private readonly float dropDuration = 0.3f;
    public override void Init(int? id = null)
    {
        base.Init(id);
        snapTarget = null;

    }
    protected override void UpdateMovement()
    {
        if (snapTarget != null)
        {
            transform.position = snapTarget.position + offset;
            return;
        }
        base.UpdateMovement();
    }
    public void Snap(Transform snapTarget)
    {
        // Only targets with a PlayerController in their parents can be latched onto.
        if (snapTarget.GetComponentInParent<PlayerController>() == null) return;
        var targetObject = snapTarget.GetComponentInParent<CreatureObject>();

        if (targetObject != null)
        {
            this.snapTarget = snapTarget;
            offset = transform.position - snapTarget.position;
            // Only x and y keep the measured offset; z is replaced with a random value between -1
            // and 0.
            offset.z = Random.Range(-1f, 0);
            var myDY = GetComponent<DynamicY>();
            myDY.SetTarget(targetObject.bodyRenderer.GetComponent<StaticY>());
            myDY.yOffset = 1;

            var buffBerrySnap = new BuffBerrySnap(this, snapSlowValue, blockThreshold);
            targetObject.AddBuff(buffBerrySnap);

            behavior.SetVariableValue("isSnapping", true);
            spine.state.SetAnimation(0, "happy", true);
        }
    }
    public void Drop()
    {

        GetComponent<DynamicY>().SetTarget(null);

        snapTarget = null;
        // The drop always covers a fixed 3 units in a random direction.
        Vector3 dropOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * 3;

        Vector3 end = transform.position + dropOffset;

        // The "Drop" key here must match the SetCanMove call in the tween callback for movement to
        // be restored.
        SetCanNotMove("Drop");

        spine.state.SetAnimation(0, "spin", true);

        body2D.DOMove(end, dropDuration).OnComplete(() =>
        {
            // Landing outside the map, with a 0.3 margin, kills the berry instead of letting it
            // resume.
            if (!EnemySpawn.IsOutMap(end, 0.3f))
            {
                spine.state.SetAnimation(0, "idle", true);
                behavior.SetVariableValue("isSnapping", false);
                SetCanMove("Drop");
            }
            else
            {
                TryDead(false);
            }

        });
    }
    public override void Dead(bool isKilled = false)
    {
        base.Dead(isKilled);
        GetComponent<DynamicY>().SetTarget(null);
    }
}
