/*
 * On the first trigger contact, flies the object 20 units directly away from the other collider
 * over five seconds, then destroys it.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Brid : MonoBehaviour
{
    SkeletonAnimation spine;
    void Start()
    {
        spine = GetComponent<SkeletonAnimation>();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Disabling the collider stops later contacts from restarting the flight.
        GetComponent<Collider2D>().enabled = false;
        spine.state.SetAnimation(0, "flying", true);
        var dir = (transform.position - collision.transform.position).normalized * 20;
        spine.skeleton.ScaleX = dir.x < 0 ? -1 : 1;
        transform.DOMove(transform.position + dir, 5f).OnComplete(()=> 
        {
            Destroy(gameObject);
        });
    }
}
