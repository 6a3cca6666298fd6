/*
 * Breaks an object into one pooled fragment per sprite in pieces, plus one stable base piece at
 * the exact position. Every piece gets the same force and the sorting order of the nearest
 * Renderer on this object or its parents. If there is no such renderer, nothing spawns.
 */
using UnityEngine;

public class FragmentGenerator : DropGenerator {
    public Sprite[] pieces;
    public Sprite basePiece;

    public override void Generate(Vector2 force) {
        var sr = GetComponentInParent<Renderer>();
        if (sr == null) {
            return;
        }
        for (int i = 0; i < pieces.Length; i++) {
            var entity = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFragmentEntity);
            entity.GetComponent<SpriteRenderer>().sprite = pieces[i];
            // Fragments scatter within ±0.64 horizontally and 0 to 1.28 upward of the generator.
            entity.transform.position = transform.position + new Vector3(Random.Range(-0.64f, 0.64f), Random.Range(0f, 1.28f), 0);
            var drop = entity.GetComponent<DropObject>();
            if (drop != null) {
                drop.SetDirection(force, sr.sortingOrder);
            }
        }
        var baseEntity = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFragmentStableEntity);
        baseEntity.GetComponent<SpriteRenderer>().sprite = basePiece;
        baseEntity.transform.position = transform.position;
        var baseDrop = baseEntity.GetComponent<DropObject>();
        if (baseDrop != null) {
            baseDrop.SetDirection(force, sr.sortingOrder);
        }
    }
}
