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
		Collider2D[] array = new Collider2D[20];
		int num = Physics2D.OverlapCollider(area, contactFilter, array);
		for (int i = 0; i < num; i++)
		{
			CreatureObject component = array[i].GetComponent<CreatureObject>();
			// Trigger colliders are skipped. Faction.None affects every side.
			if (!array[i].isTrigger && !(component == null) && !component.IsIgnoreForceBuff && (Faction != component.Faction || Faction == Faction.None))
			{
				Vector3 a = base.transform.position - component.transform.position;
				if (!isAttractive)
				{
					a = -a;
				}
				// Within one frame's step of the centre nothing moves, so attracted creatures
				// don't overshoot and repelled ones that close to the centre stay put.
				if (a.magnitude > attractiveSpeed * Time.deltaTime)
				{
					component.transform.Translate(a.normalized * attractiveSpeed * Time.deltaTime, Space.World);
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
