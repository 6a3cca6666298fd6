/*
 * Creature that turns its fire object on at each Init and off before the base death effect plays.
 */
using System.Collections;
using UnityEngine;

public class DragonFruitKidObject : CreatureObject {
    public GameObject fireGameObject;

    public override void Init(int? id = null) {
        base.Init(id);
        fireGameObject.SetActive(true);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled) {
        fireGameObject.SetActive(false);
        yield return StartCoroutine(base.ShowDeadFX(isKilled));
    }
}
