/*
 * Moves a looping swarm sound to the average position of a list of damage objects every 0.2
 * seconds, picking one of three clips by how many lie within 5 units of that point, until the list
 * empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeeAudio : MonoBehaviour
{
	public AudioClip[] clips;

	public void Setup(List<DamageObject> dmgs)
	{
		StartCoroutine(UpdateCoroutine(dmgs));
	}

	private IEnumerator UpdateCoroutine(List<DamageObject> dmgs)
	{
		var audioSource = GetComponent<AudioSource>();
		while (dmgs.Count > 0)
		{
			yield return new WaitForSeconds(0.2f);
			var center = Vector3.zero;
			// Iterates a copy because null or inactive entries are removed from the caller's own
			// list.
			foreach (var dmg in dmgs.ToArray())
			{
				if (dmg == null || !dmg.gameObject.activeInHierarchy)
					dmgs.Remove(dmg);
				else center += dmg.transform.position;
			}
			if (dmgs.Count <= 0)
				break;
			center /= dmgs.Count;
			var nearby = 0;
			foreach (var dmg in dmgs)
			{
				if (Vector3.SqrMagnitude(dmg.transform.position - center) < 5f * 5f)
					nearby++;
			}
			transform.position = center;
			if (nearby < 4)
				audioSource.clip = clips[0];
			else if (nearby < 10)
				audioSource.clip = clips[1];
			else
				audioSource.clip = clips[2];
			if (nearby == 0)
				audioSource.Stop();
			else if (!audioSource.isPlaying)
				audioSource.Play();
		}
	}
}
