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
		// At most 20 overlapping colliders are handled per frame; any beyond that are ignored.
		Collider2D[] array = new Collider2D[20];
		int num = Physics2D.OverlapCollider(area, contactFilter, array);
		for (int i = 0; i < num; i++)
		{
			Bullet component = array[i].GetComponent<Bullet>();
			if (!(component == null) && (Faction != component.Faction || Faction == Faction.None))
			{
				Vector2 b = base.transform.position - component.transform.position;
				if (!isAttractive)
				{
					b = -b;
				}
				// Wraps the signed turn into -180..180 so the projectile turns the short way.
				float num2 = Quaternion.FromToRotation(component.transform.right, b).eulerAngles.z;
				if (num2 > 180f)
				{
					num2 -= 360f;
				}
				if (num2 < -180f)
				{
					num2 += 360f;
				}
				// Turning is capped at attractiveAngle degrees per second (90 at 0.02 s gives 1.8°
				// per frame). Speed grows only once the projectile is aligned.
				if (Mathf.Abs(num2) > attractiveAngle * Time.deltaTime)
				{
					component.transform.Rotate(new Vector3(0f, 0f, Mathf.Sign(num2) * attractiveAngle * Time.deltaTime));
				}
				else
				{
					component.Networkspeed = component.speed + attractiveSpeed * Time.deltaTime;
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
