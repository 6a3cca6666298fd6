/*
 * A display spot that places items at a local show point and sets them up for sale. Server calls
 * forward to ClientRpcs, which parent the item, correct for its sprite pivot and set sort order by
 * height. SetupSale turns off DynamicY while the item is displayed and turns it back on when the
 * sale happens. A sold-out sign can appear either for an empty slot or after a sale.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

#pragma warning disable 618
public class CenterShow : NetworkBehaviour {
	public Vector3 showPosition;
	public Vector3 pricePosition;

	public Vector3 ShowPositionInWorld {
		get { return transform.TransformPoint(showPosition); }
	}

	public Vector3 PricePositionInWorld {
		get { return transform.TransformPoint(pricePosition); }
	}

	public virtual void SetupShow(Transform item) {
		RpcSetupShow(item.gameObject);
	}

	[ClientRpc]
	void RpcSetupShow(GameObject item) {
		item.transform.SetParent(transform);

		var offset = Vector3.zero;
		var spr = item.GetComponentInChildren<SpriteRenderer>();
		if (spr != null) {
			// Converts the pivot's distance from the sprite centre into world units. Example:
			// pivot (16,0), 32x32 rect, 16 ppu gives (0,-1).
			var truePivot = (spr.sprite.pivot - spr.sprite.rect.size * 0.5f) / spr.sprite.pixelsPerUnit;
			offset = new Vector3(truePivot.x, truePivot.y, 0);
		}

		item.transform.localPosition = showPosition + offset;
		var rend = item.GetComponentInChildren<Renderer>();
		if (rend != null) {
			// Lower positions draw on top: y = 2.5 gives order -249.
			rend.sortingOrder = -(int) (transform.position.y * 100) + 1;
		}
	}

	public SaleItem SetupSale(GameObject item, bool showSign) {
		if (item == null) {
			// A null item only shows the sold-out sign when requested, and returns null instead of
			// a SaleItem.
			if (showSign) {
				RpcShowSign();
			}

			return null;
		}

		var saleItem = item.GetComponent<SaleItem>();
		saleItem.enabled = true;
		saleItem.PricePosition = PricePositionInWorld;
		RpcDyActive(item, false);
		// The handler captures item and showSign, so each sale restores that item's DynamicY and
		// may show the sign.
		saleItem.OnSale += () => {
			if (showSign) {
				RpcShowSign();
			}

			RpcDyActive(item, true);
		};
		SetupShow(item.transform);
		return saleItem;
	}


	[ClientRpc]
	private void RpcDyActive(GameObject go, bool active) {
		if (go == null) {
			return;
		}

		var dy = go.GetComponent<DynamicY>();
		if (dy == null) {
			return;
		}

		dy.enabled = active;
	}

	[ClientRpc]
	public void RpcShowSign() {
		var ani = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyShopSoldOutSign);
		ani.transform.position = ShowPositionInWorld;
		var rend = ani.GetComponentInChildren<Renderer>();
		if (rend != null) {
			rend.sortingOrder = -(int) (transform.position.y * 100) + 1;
		}
	}

	private void OnDrawGizmos() {
		Gizmos.color = new Color(1, 0, 0, 0.5f);
		Gizmos.DrawSphere(ShowPositionInWorld, 0.1f);
		Gizmos.DrawSphere(PricePositionInWorld, 0.1f);
	}
}
