/*
 * Each time the object is enabled it shows a random sprite from spriteList and can pop in from 0.3
 * scale.
 */
using UnityEngine;
using DG.Tweening;

public class RandomSprite : MonoBehaviour
{
    public Sprite[] spriteList;
    public bool isScaleIn;

    SpriteRenderer sr;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        // The integer Random.Range excludes its maximum, so the index always falls inside the
        // array.
        int index = Random.Range(0, spriteList.Length);
        sr.sprite = spriteList[index];

        if (isScaleIn)
        {
            transform.localScale = Vector3.one * 0.3f;
            transform.DOScale(Vector3.one, 0.05f);
        }
    }
}
