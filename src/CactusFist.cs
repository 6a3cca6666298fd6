/*
 * Tracks whether a boss fist is broken and shows or hides it. Break sets the flag once, can fire
 * the bullet pattern, and plays a sound. BreakParticle spawns debris and hides the fist and its
 * shadow. FistReborn and FistRebornParticle undo these two steps separately.
 */
using UnityEngine;

public class CactusFist : MonoBehaviour
{
	public BossCactusObject boss;

	public GameObject shadow;

	public GameObject brokenFist;

	public BulletSetSectorAndLine bulletSet;

	public Renderer render;

	public bool isBroken;

	public SoundMod breakSound;

	public void Break(bool willEmit = true)
	{
		// A second Break does nothing, with no bullets and no sound, until FistReborn clears the
		// flag.
		if (!isBroken)
		{
			isBroken = true;
			if (willEmit)
			{
				bulletSet.Emit();
			}
			breakSound.Play();
		}
	}

	public void BreakParticle()
	{
		GameObject gameObject = Object.Instantiate(brokenFist);
		gameObject.transform.position = base.transform.position;
		DropObject[] componentsInChildren = gameObject.GetComponentsInChildren<DropObject>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			// Each debris piece is pushed straight out from the fist's centre.
			Vector3 vector = componentsInChildren[i].transform.position - base.transform.position;
			componentsInChildren[i].SetDirection(vector.normalized);
		}
		render.enabled = false;
		shadow.SetActive(value: false);
	}

	public void FistReborn()
	{
		isBroken = false;
	}

	public void FistRebornParticle()
	{
		render.enabled = true;
		shadow.SetActive(value: true);
	}
}
