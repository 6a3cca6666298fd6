/*
 * Sells five weapon buff offers from an interactive object. The offers are rolled at random from
 * the config's WeaponBuff list unless some are already set, and a StorageItem saves and restores
 * them as a JSON array under WeaponBuffs. The server forwards highlight changes and interactions
 * to clients: highlighting plays a shop animation and opens a key tip panel, and interacting opens
 * a UI window on the interacting player's client only, announcing this seller through
 * WeaponIncreaseSetupEvent.
 */
using Mirror;
using SimpleJSON;
using NorbeVex;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeaponIncreaseSeller : InteractiveObject
{
	public bool autoRefresh;
	[HideInInspector]
	public WeaponBuffDefine[] weaponBuffs;

	private Animator animator;

	public static readonly int Count = 5;

	private void Awake()
	{
		StorageItem storageItem = this.GetComponent<StorageItem>();
		if (storageItem == null)
		{
			storageItem = this.gameObject.AddComponent<StorageItem>();
		}
		storageItem.Setup(delegate
		{
			if (this.weaponBuffs != null)
			{
				JSONArray jSONArray = new JSONArray();
				for (int i = 0; i < this.weaponBuffs.Length; i++)
				{
					if (this.weaponBuffs[i] != null)
					{
						// Each slot is stored as an object with its ClassName, ID, Key and Price;
						// empty slots stay null so slot positions survive a save and load.
						jSONArray[i][nameof(WeaponBuffDefine.ClassName)] = this.weaponBuffs[i].ClassName;
						jSONArray[i][nameof(WeaponBuffDefine.ID)] = this.weaponBuffs[i].ID;
						jSONArray[i][nameof(WeaponBuffDefine.Key)] = this.weaponBuffs[i].Key;
						jSONArray[i][nameof(WeaponBuffDefine.Price)] = this.weaponBuffs[i].Price;
					}
					else
					{
						jSONArray[i] = null;
					}
				}
				storageItem.SetData("WeaponBuffs", jSONArray);
			}
		},//store
		delegate
		{
			JSONNode data = storageItem.GetData("WeaponBuffs");
			if (data != null)
			{
				// The array is rebuilt at Count slots regardless of how many entries were saved.
				this.weaponBuffs = new WeaponBuffDefine[WeaponIncreaseSeller.Count];
				for (int i = 0; i < data.Count; i++)
				{
					if (data[i] != null)
					{
						this.weaponBuffs[i] = new WeaponBuffDefine
						{
							ClassName = data[i][nameof(WeaponBuffDefine.ClassName)],
							ID = data[i][nameof(WeaponBuffDefine.ID)],
							Key = data[i][nameof(WeaponBuffDefine.Key)],
							Price = data[i][nameof(WeaponBuffDefine.Price)]
						};
					}
					else
					{
						this.weaponBuffs[i] = null;
					}
				}
			}
		});//read

		this.animator = this.GetComponentInChildren<Animator>();

		// Only a missing or empty offer list triggers a new roll, so offers already set are kept.
		if (this.weaponBuffs == null || this.weaponBuffs.Length == 0)
		{
			this.RandomWeaponBuff();
		}
	}

	public void RandomWeaponBuff()
	{
		List<WeaponBuffDefine> weaponBuffs = NorbeVex.GameManager.GetManager<DataManager>().config.WeaponBuff;

		this.weaponBuffs = new WeaponBuffDefine[WeaponIncreaseSeller.Count];
		for (int i = 0; i < WeaponIncreaseSeller.Count; i++)
		{
			// Each slot is drawn independently with replacement, so one buff can fill several
			// slots.
			int index = Random.Range(0, weaponBuffs.Count);
			this.weaponBuffs[i] = weaponBuffs[index];
		}
	}

	protected override void UpdateHighlight()
	{
		base.UpdateHighlight();

		GameObject playerGO = this.CurrentInteractor != null ? this.CurrentInteractor.gameObject : null;
		// The highlight is on while the interactors collection is non-empty; the current
		// interactor tells clients which player the tip panel belongs to.
		this.RpcUpdateHighlight(this.interactors.Count > 0, playerGO);
	}

	[ClientRpc]
	private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
	{
		if (isHighlight)
		{
			PlayerObject player = playerGO.GetComponent<PlayerObject>();

			// The enable animation only starts if it isn't already playing, and the disable one
			// only follows it, so repeated RPCs don't restart either clip.
			if (!animator.GetCurrentAnimatorStateInfo(0).IsName("enableshopping"))
			{
				animator.CrossFade("enableshopping", 0.0f);
			}

			GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, this.InfoPosition, player);
		}
		else
		{
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("enableshopping"))
			{
				animator.CrossFade("disableshopping", 0f);
			}
			GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
		}
	}

	public override void OnInteraction(PlayerObject target)
	{
		// Players with no known connection get nothing; the TargetRpc runs on that one client
		// only.
		NetworkConnection connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
		if (connection != null)
		{
			this.TargetOnInteraction(connection);
		}
	}

	[TargetRpc]
	private void TargetOnInteraction(NetworkConnection connection)
	{
		GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUITab);

		EventDispatcher.Instance.Raise(new WeaponIncreaseSetupEvent(this));
	}
}

public class WeaponIncreaseSetupEvent : NorbeVex.Event
{
	public WeaponIncreaseSeller seller;

	public WeaponIncreaseSetupEvent(WeaponIncreaseSeller seller)
	{
		this.seller = seller;
	}
}
