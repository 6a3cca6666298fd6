/*
 * Parents an item to this transform at showPosition and shifts it sideways by the distance between
 * its sprite's pivot and the sprite's center.
 */
using UnityEngine;

public class BottomCenterShow : CenterShow
{
    public override void SetupShow(Transform item)
    {
        item.SetParent(transform);

        Vector3 offset = Vector2.zero;

        SpriteRenderer sp = item.GetComponent<SpriteRenderer>();
        if(sp != null)
        {
            // For a sprite 64 pixels wide with pivot x at 48 and 32 pixels per unit, the shift is
            // (48 − 32) / 32 = 0.5 units. The vertical part is discarded.
            Vector2 offset2D = (sp.sprite.pivot - sp.sprite.rect.size * 0.5f) / sp.sprite.pixelsPerUnit;
            offset = new Vector3(offset2D.x, 0);
        }

        item.localPosition = showPosition + offset;
    }

}
