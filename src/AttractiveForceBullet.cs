/*
 * Each frame, steers bullets on the Damage layer that overlap this object's collider toward it, or
 * away from it when isAttractive is false. It acts on bullets of another faction, or on any bullet
 * when this Faction is None. Start builds the contact filter once. Update turns each bullet by at
 * most attractiveAngle degrees per second, and speeds it up only once it points the right way.
 */
using UnityEngine;

public class AttractiveForceBullet : MonoBehaviour
{
	private void Start()
	{
		area = base.GetComponent<Collider2D>();
		contactFilter = default(ContactFilter2D);
		contactFilter.useTriggers = true;
		contactFilter.SetLayerMask(1 << LayerMask.NameToLayer("Damage"));
		contactFilter.useLayerMask = true;
	}

	private void Update()
	{
		// With a fixed buffer of 20, any overlaps past the twentieth are skipped for that frame.
		Collider2D[] colliders = new Collider2D[20];
		int overlapCount = Physics2D.OverlapCollider(area, contactFilter, colliders);
		for (int i = 0; i < overlapCount; i++)
		{
			Bullet bullet = colliders[i].GetComponent<Bullet>();
			if (!(bullet == null) && (Faction != bullet.Faction || Faction == Faction.None))
			{
				Vector2 direction = base.transform.position - bullet.transform.position;
				if (!isAttractive)
				{
					direction = -direction;
				}
				// The z angle arrives in 0..360 and is shifted into -180..180 so the bullet turns
				// the shorter way; 270 becomes -90, a clockwise turn.
				float turn = Quaternion.FromToRotation(bullet.transform.right, direction).eulerAngles.z;
				if (turn > 180f)
				{
					turn -= 360f;
				}
				if (turn < -180f)
				{
					turn += 360f;
				}
				// When the turn left fits in one frame's step, the bullet counts as aligned and
				// speeds up by attractiveSpeed per second rather than rotating.
				if (Mathf.Abs(turn) > attractiveAngle * Time.deltaTime)
				{
					bullet.transform.Rotate(new Vector3(0f, 0f, Mathf.Sign(turn) * attractiveAngle * Time.deltaTime));
				}
				else
				{
					bullet.Networkspeed = bullet.speed + attractiveSpeed * Time.deltaTime;
				}
			}
		}
	}

	public float attractiveAngle;

	public float attractiveSpeed;

	public Faction Faction;

	public bool isAttractive = true;

	private Collider2D area;

	private ContactFilter2D contactFilter;
}
