/*
 * Reports whether every player is inside this object's 2D collider; BeginnersGuide polls IsReady
 * each frame to start the guide and to move between rooms.
 */
using NorbeVex;
using UnityEngine;

public class BeginnersGuideRoomTrigger : MonoBehaviour {
    private Collider2D area;

    void Start() {
        area = GetComponent<Collider2D>();
    }

    /// <summary>
    /// Counts the non-trigger colliders overlapping the area on the layers this object's layer
    /// collides with, reading at most 5 overlaps. With 2 players whose colliders are both inside, 2
    /// &gt;= 2 gives true. Any other non-trigger collider on those layers also counts. The area is
    /// only set in Start.
    /// </summary>
    public bool IsReady() {
        var playerCount = GameManager.GetManager<LogicManager>().GetPlayers().Count;
        if (playerCount <= 0) {
            return false;
        }
        var contactFilter = new ContactFilter2D {
            useTriggers = true
        };
        contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
        contactFilter.useLayerMask = true;
        var contacts = new Collider2D[5];
        var overlapCount = Physics2D.OverlapCollider(area, contactFilter, contacts);
        var playerColliderCount = 0;
        for (int i = 0; i < overlapCount; i++) {
            if (contacts[i].isTrigger == false) {
                playerColliderCount++;
            }
        }
        if (playerColliderCount >= playerCount) {
            return true;
        }
        return false;
    }
}
