/*
 * Draws a laser along this object's right axis with a LineRenderer, scrolling its texture every
 * frame by moveRate. The beam length is the fixed distance when one is set; otherwise it comes
 * from a 2D raycast against the Default and Terrain layers, capped at maxDistance. Both settings
 * go back to 100 and "none" on every enable. An optional aim particle sits at the beam's end and
 * shows only when the beam reaches its full length.
 */
using UnityEngine;

public class LaserLine : MonoBehaviour
{
    public GameObject aimParticle;
    public float moveRate = -1;

    private float offset = 0;
    private LineRenderer laser;

    private float maxDistance;
    private float fixedDistance;

    void Awake()
    {
        laser = GetComponent<LineRenderer>();
    }

    private void OnEnable()
    {
        maxDistance = 100;
        // -1 means no fixed distance, which tells LateUpdate to raycast instead.
        fixedDistance = -1;
    }

    public void SetMaxDistance(float distance) {
        maxDistance = distance;
    }

    public void SetFixedDistance(float distance) {
        fixedDistance = distance;
    }

    private void LateUpdate()
    {
        offset += moveRate * Time.deltaTime;
        laser.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));

        float distance = maxDistance;
        if (fixedDistance == -1) {
            // Sets the bit for each of the two layers so the ray hits either.
            int layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Terrain");
            // The ray starts 0.5 units along right, and hit.distance is measured from that start
            // point.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + transform.right * 0.5f, transform.right, maxDistance, layerMask);
            if (hit && hit.distance < maxDistance) {
                distance = hit.distance;
            }
        }
        else {
            distance = fixedDistance;
        }
        // Only point index 1 is changed, to (distance, 0); point 0 keeps its configured position.
        laser.SetPosition(1, new Vector2(distance, 0));
        if (aimParticle != null) {
            // Shown only when nothing blocked the beam; for example, with max 100 and a hit at 40,
            // the particle is hidden.
            aimParticle.SetActive(Mathf.Abs(distance - maxDistance) < 0.1f);
            aimParticle.transform.position = transform.position + transform.rotation * new Vector2(distance, 0);
        }

    }
}
