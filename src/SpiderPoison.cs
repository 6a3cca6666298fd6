/*
 * Shows poison falling from 30 units above a spot over fallDuration, easing in, then leaves a
 * pooled poison object there and deactivates itself.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public class SpiderPoison : MonoBehaviour
{
    public GameObject poison;
    public Transform fallingPoison;
    private float fallDuration = 1.5f;

    public void Fall(int ownerID, Vector3 pos)
    {
        transform.position = pos;
        fallingPoison.localPosition = new Vector3(0, 30);
        fallingPoison
            .DOLocalMove(Vector3.zero, fallDuration)
            .OnComplete(() =>
            {
                PoolManager.SharedInstance.GetEntity(poison).transform.position = transform.position;
                gameObject.SetActive(false);
            })
            .SetEase(Ease.InQuad);
    }
}
