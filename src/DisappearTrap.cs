/*
 * Trap that vanishes once its room unlocks and keeps that state across save and restore through
 * the IsClose flag held in StorageItem.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using NorbeVex;


public class DisappearTrap : MonoBehaviour
{
    public GameObject fxPrefab;
    public Vector3 fxPosOffset;
    bool isClose;
    private void Awake() {
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoomEvent);

        var storageItem = GetComponent<StorageItem>();
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        storageItem.Setup(() =>
        {
            storageItem.Data["IsClose"] = isClose;
        }, () =>
        {
            isClose = storageItem.Data["IsClose"];
        });
        // If isClose is already true at this point, the trap starts hidden.
        if (isClose)
        {
            gameObject.SetActive(false);
        }
    }
    private void OnDestroy() {
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoomEvent);
    }

    private void OnUnlockRoomEvent(UnlockRoomEvent e)
    {
        isClose = true;
        // Shrinks to nothing over 0.2 seconds before deactivating, while the effect appears at
        // fxPosOffset, the spot OnDrawGizmos marks in the editor.
        transform.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        PoolManager.SharedInstance.GetEntity(fxPrefab).transform.position = transform.position + fxPosOffset;
    }

    private void OnDrawGizmos() {
        Gizmos.DrawSphere(transform.position + fxPosOffset, 0.2f);
    }
}
