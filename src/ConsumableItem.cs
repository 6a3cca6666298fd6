/*
 * A lootable supply item that is hidden on every client after being looted. InfoPosition places
 * the info text 0.5 units above the top of the first child renderer.
 */
using I2.Loc;
using Mirror;
using NorbeVex;
using UnityEngine;

#pragma warning disable 618
public class ConsumableItem : Item {
	/// <summary>
	/// 补给品底部显示属性的位置
	/// </summary>
	protected Vector3 InfoPosition {
		get {
			var bounds = GetComponentInChildren<Renderer>().bounds;
			var center = bounds.center;
			// Example: bounds centre y 1, height 2 gives a point at y 2.5.
			var offset = new Vector3(0, bounds.size.y / 2 + 0.5f, 0);
			return center + offset;
		}
	}

	public override void OnLoot(HumanoidObject host) {
		base.OnLoot(host);
		RpcSetActiveFalse();
	}

	[ClientRpc]
	private void RpcSetActiveFalse() {
		GlobalFunction.CanDestroyOnLoad(gameObject);
		gameObject.SetActive(false);
	}
}
