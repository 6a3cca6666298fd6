/*
 * Drives a monster shield whose hit points pick which state object is visible. Damage lowers hp
 * and punches the scale. At zero or below, the collider turns off and clients get break effects,
 * and after resetDuration seconds hp is full again. Only the server runs Reset on enable, and
 * every view change reaches clients through RpcUpdateView.
 */
using System.Collections;
using DG.Tweening;
using Mirror;
using UnityEngine;

public class CakeUFOShield : NetworkBehaviour, IDamageable, IFaction
{
	public float resetDuration = 15f;

	public float maxHp;

	public float hp;

	public GameObject[] states;

	public GameObject breakFXPrefab;

	public SoundMod hurtSoundMod;

	private Collider2D area;

	private Vector3 initalScale;

	private Tween punchTween;

	public int ID { get; set; }

	public Faction Faction => Faction.Monster;

	private void Awake()
	{
		ID = UnityEngine.Random.Range(0, int.MaxValue);
		area = GetComponent<Collider2D>();
		initalScale = base.transform.localScale;
	}

	private void OnEnable()
	{
		if (NetworkServer.active)
		{
			Reset();
		}
	}

	private IEnumerator ResetCoroutine()
	{
		yield return new WaitForSeconds(resetDuration);
		Reset();
	}

	public void OnDamage(DamageInfo damageInfo)
	{
		hp -= damageInfo.damage;
		UpdateView();
		if (hp <= 0f)
		{
			RpcBreakFX();
			// With the collider off, the shield takes no hits until Reset turns it back on.
			area.enabled = false;
			StartCoroutine(ResetCoroutine());
			return;
		}
		RpcDamageFX();
		if (punchTween != null)
		{
			punchTween.Kill();
		}
		// The scale is restored before a new punch, so an interrupted tween's partial scale never
		// builds up.
		base.transform.localScale = initalScale;
		punchTween = base.transform.DOPunchScale(Vector3.one * 0.4f, 0.1f, 10);
	}

	[ClientRpc]
	private void RpcBreakFX()
	{
		if (breakFXPrefab != null)
		{
			PoolManager.SharedInstance.GetEntity(breakFXPrefab, 1, false).transform.position = base.transform.position;
		}
	}

	[ClientRpc]
	private void RpcDamageFX()
	{
		if (hurtSoundMod != null)
		{
			hurtSoundMod.Play();
		}
	}

	private void Reset()
	{
		hp = maxHp;
		UpdateView();
		area.enabled = true;
	}

	private void UpdateView()
	{
		// The last state is for full hp, the first for zero or less, and the states between them
		// scale with hp. For example, with 5 states and hp 40 of 100: (int)(0.4*3)+1 = 2.
		int stateIndex = 0;
		if (hp == maxHp)
		{
			stateIndex = states.Length - 1;
		}
		else if (hp <= 0f)
		{
			stateIndex = 0;
		}
		else
		{
			float hpRatio = hp / maxHp;
			stateIndex = Mathf.Clamp((int)(hpRatio * (states.Length - 2)) + 1, 1, states.Length - 2);
		}
		RpcUpdateView(stateIndex);
	}

	[ClientRpc]
	private void RpcUpdateView(int index)
	{
		for (int i = 0; i < states.Length; i++)
		{
			states[i].SetActive(i == index);
		}
	}
}
