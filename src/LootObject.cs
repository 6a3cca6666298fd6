/*
 * Handles a dropped item that players highlight and interact with. Non-weapon items are picked up
 * as soon as interaction starts. Weapons show a comparison panel and can either be picked up, or
 * sold by holding the interaction for two seconds. Highlight state goes to every client through
 * RpcUpdateHighlight, while the weapon panel event goes only to the highlighting player's
 * connection. Selling runs as a coroutine that broadcasts progress for shake-and-grow feedback,
 * and StopSell undoes that feedback. EndInteraction disables the component and drops OnLoot
 * subscribers.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Mirror;
using DG.Tweening;

using NorbeVex;

public class LootObject : InteractiveObject
{
	public event System.Action OnLoot;

	protected override Vector3 InfoPosition => base.InfoPosition + new Vector3(0, 0.4f, 0);

	/// <summary>
	/// Cached by the Item property on first access.
	/// </summary>
	private ItemObject item;

	ItemObject Item
	{
		get
		{
			if (item == null)
			{
				item = GetComponent<ItemObject>();
			}
			return item;
		}
	}

	/// <summary>
	/// The interactor's weapon as last seen by Update, used to notice a weapon switch.
	/// </summary>
	Weapon weapon;

	public float SellProgress { get; protected set; }
	/// <summary>
	/// Non-null while a sale is running, which blocks a second sale from starting.
	/// </summary>
	Coroutine sellingCoroutine = null;
	Tweener sellTweener;
	/// <summary>
	/// The player who started the current sale; only they can cancel it through OnInteraction.
	/// </summary>
	[System.NonSerialized] PlayerObject sellingPlayer = null;

	protected override void OnEnable()
	{
		base.OnEnable();
		ResetInteraction();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// OnDisable also fires when the GameObject is deactivated, with enabled still true; the
		// check ends the interaction only when the component itself was disabled.
		if (!enabled) EndInteraction();
	}

	protected override void Update()
	{
		base.Update();

		// A weapon switch refreshes the highlight so the comparison panel shows the new pair.
		if (Item is Weapon && interactors.Count > 0 && weapon != CurrentInteractor.CurrentWeapon)
		{
			weapon = CurrentInteractor.CurrentWeapon;
			UpdateHighlight();
		}
	}

	public override void OnHighlighted(PlayerObject target)
	{
		base.OnHighlighted(target);

		if (Item is Weapon) WeaponPanelOpen(target, true);
	}

	public override void OnCancelHighlight(PlayerObject target)
	{
		base.OnCancelHighlight(target);

		if (Item is Weapon) WeaponPanelOpen(target, false);
	}

	private void WeaponPanelOpen(PlayerObject target, bool active)
	{
		NetworkConnection connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);

		if (connection != null)
		{
			TargetWeaponPanelOpen(connection, target.gameObject, active);
		}
	}

	[TargetRpc]
	private void TargetWeaponPanelOpen(NetworkConnection connection, GameObject playerGO, bool active)
	{
		PlayerObject target = playerGO.GetComponent<PlayerObject>();

		if (active) EventDispatcher.Instance.Raise(new PanelWeaponOpenEvent(target));
		else EventDispatcher.Instance.Raise(new PanelWeaponCloseEvent(target));
	}

	protected override void UpdateHighlight()
	{
		base.UpdateHighlight();

		// With no interactor this is null, but RpcUpdateHighlight reads it only when isHighlight
		// is true.
		GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;

		RpcUpdateHighlight(interactors.Count > 0, playerGO);
	}

	[ClientRpc]
	private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
	{
		if (Item is Weapon)
		{
			if (isHighlight)
			{
				PlayerObject playerSource = playerGO.GetComponent<PlayerObject>();

				if (Item is Weapon)
				{
					Weapon weaponSelected = Item as Weapon;
					// Key is the weapon on the ground; value is the weapon the player holds.
					KeyValuePair<Weapon, Weapon> info = new KeyValuePair<Weapon, Weapon>(weaponSelected, playerSource.CurrentWeapon);
					GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelWeaponInfo, this, InfoPosition, info);
				}
				else
					GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, playerSource);

				SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundHighlight);

			}
			else
			{
				if (Item is Weapon) GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelWeaponInfo, this);
				else GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);

			}
		}
		else // ITEM
		{
			if (isHighlight)
			{
				Item item = GetComponent<Item>();

				if (string.IsNullOrEmpty(item.Info))
				{
					if (!string.IsNullOrEmpty(item.infoTerm))
					{

						// Without Info, a localization term is shown, joined to its prefix by '#',
						// e.g. prefix "a" and term "b" give "a#b".
						string text = "";
						if (string.IsNullOrEmpty(item.prefixTerm))
							text = item.infoTerm;
						else
							text = item.prefixTerm + "#" + item.infoTerm;

						GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelMessage, this, InfoPosition, new TextReadI2(text));
						return;
					}
					else
					{
						GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, CurrentInteractor);
						return;
					}
				}

				GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelMessage, this, InfoPosition, new TextRead(item.Info));
			}
			else
			{
				// Both panels are closed because the one that was opened is not recorded.
				GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelMessage, this);
				GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
			}
		}
	}


	public override void OnInteractionStart(PlayerObject target)
	{
		base.OnInteractionStart(target);

		if (Item is Weapon)
		{
			if (Item is Weapon)
			{
				if (sellingCoroutine == null)
				{
					// Resets the client feedback before a new sale can start.
					StopSell();

					if (target.weaponList.Count > 1) // Won't sell if there is only one weapon
						sellingCoroutine = StartCoroutine(Selling(target));
				}
			}
		}
		else
		{
			// Disabling afterwards runs OnDisable, which ends the interaction and clears OnLoot.
			OnLoot?.Invoke();
			target.GetLoot(gameObject);
			enabled = false;
		}
	}

	IEnumerator Selling(PlayerObject target)
	{
		sellingPlayer = target;
		const float duration = 2;
		const float minDuration = 0.2f;
		float realTimer = 0;

		float timer = 0;
		if (sellTweener != null) sellTweener.Kill();

		// Tweens timer from 0 to 2 over 2 seconds with InSine easing, so progress starts slow:
		// after 1 s, timer is about 0.59 and progress about 0.29.
		sellTweener = DOTween.To(() =>
		{
			return timer;
		}, x =>
		{
			timer = x;
		}, duration, duration).SetEase(Ease.InSine);

		while (timer < duration)
		{
			realTimer += Time.deltaTime;
			// Progress is broadcast only after 0.2 s of real time, so a brief press gives no
			// feedback.
			if (realTimer > minDuration) RpcSelling(timer / duration);

			// Cancels if the object is gone, disabled, or the seller stopped interacting.
			if (this == null || !enabled || !interactors.Contains(target)) // Cancel
				StopSell();

			yield return 0;
		}

		Sell(target);
	}

	[ClientRpc]
	void RpcSelling(float progress)
	{
		SellProgress = progress;
		if (SellProgress > 0)
		{
			// Feedback
			transform.localScale = Vector3.one + Vector3.one * (SellProgress * 0.5f + Random.Range(-0.1f, 0.1f));
			transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-5f, 5f));
		}
	}

	protected void StopSell()
	{
		RpcStopSell();

		if (sellingCoroutine != null) StopCoroutine(sellingCoroutine);
		sellingCoroutine = null;
		sellingPlayer = null;
	}

	[ClientRpc]
	void RpcStopSell()
	{
		SellProgress = 0;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}

	protected virtual void Sell(PlayerObject target)
	{
		(Item as Weapon).Sell();
		RpcSell();
	}

	[ClientRpc]
	void RpcSell()
	{
		PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSoldWeapon).transform.position = transform.position;
	}

	public override void OnInteraction(PlayerObject target)
	{
		base.OnInteraction(target);

		if (Item is Weapon)
		{
			// Nonzero progress means a sale is under way, and a second interaction from the seller
			// cancels it.
			if (SellProgress != 0)
			{
				if (sellingPlayer != target) return;
				StopSell();
			}
			else
			{
				if (target.GetLoot(gameObject)) // 습득 실패시, LootObject, ItemObject 지우지 않음.
				{
					OnLoot?.Invoke();
					EndInteraction();
				}
			}
		}
	}

	protected override void EndInteraction()
	{
		base.EndInteraction();

		// Disabling re-enters EndInteraction through OnDisable; the check keeps that nested call
		// from disabling again.
		if (enabled) enabled = false;
		OnLoot = null;
	}
}
