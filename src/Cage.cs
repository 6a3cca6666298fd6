/*
 * Breaking this cage destroys its lock object and reveals its optional release object, which stays
 * hidden from Awake onward until then.
 */
using DG.Tweening;
using UnityEngine;

public class Cage : BreakableObject
{
    public string key;
    public int level;
    public GameObject lockObject;
    public GameObject releaseObject;
    protected override void Awake()
    {
        base.Awake();
        if (releaseObject != null) releaseObject.SetActive(false);
    }
    public override void Breaking(Vector2 force)
    {
        base.Breaking(force);
        Destroy(lockObject);
        if (releaseObject != null) releaseObject.SetActive(true);
    }
}
