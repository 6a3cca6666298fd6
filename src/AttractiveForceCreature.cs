/*
 * Each frame, moves solid creatures on the Player or Enemy layers that overlap this collider
 * toward it, or away when isAttractive is false. It moves them at attractiveSpeed units per second
 * in world space. Creatures flagged IsIgnoreForceBuff are skipped, as are those of the same
 * faction unless this Faction is None.
 */
using UnityEngine;

public class AttractiveForceCreature : MonoBehaviour
{
	private void Start()
	{
		area = base.GetComponent<Collider2D>();
		contactFilter = default(ContactFilter2D);
		contactFilter.useTriggers = true;
		contactFilter.SetLayerMask(1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy"));
		contactFilter.useLayerMask = true;
	}

	private void Update()
	{
		Collider2D[] colliders = new Collider2D[20];
		int overlapCount = Physics2D.OverlapCollider(area, contactFilter, colliders);
		for (int i = 0; i < overlapCount; i++)
		{
			CreatureObject creature = colliders[i].GetComponent<CreatureObject>();
			// Because the filter includes triggers, the isTrigger check leaves only solid
			// colliders to push or pull.
			if (!colliders[i].isTrigger && !(creature == null) && !creature.IsIgnoreForceBuff && (Faction != creature.Faction || Faction == Faction.None))
			{
				Vector3 offset = base.transform.position - creature.transform.position;
				if (!isAttractive)
				{
					offset = -offset;
				}
				// Movement stops once the distance is within one frame's step, so attraction does
				// not overshoot the centre; speed 5 at dt 0.02 stops within 0.1 units.
				if (offset.magnitude > attractiveSpeed * Time.deltaTime)
				{
					creature.transform.Translate(offset.normalized * attractiveSpeed * Time.deltaTime, Space.World);
				}
			}
		}
	}

	public float attractiveSpeed;

	public Faction Faction;

	public bool isAttractive = true;

	private Collider2D area;

	private ContactFilter2D contactFilter;
}
