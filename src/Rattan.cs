/*
 * A vine that starts hidden. Emit shows an attack warning, waits 0.8 s, then grows along local x
 * up to distance and shrinks back before hiding itself. UpdateDistance keeps the line end, the box
 * collider and the head at the same length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rattan : MonoBehaviour
{
    public float moveRate = 10f;
    public float distance = 10f;

    public GameObject head;

    private LineRenderer line;
    private BoxCollider2D box;

    void Awake()
    {
        line = GetComponent<LineRenderer>();
        box = GetComponent<BoxCollider2D>();

        UpdateDistance(0f);
        gameObject.SetActive(false);
        head.SetActive(false);
    }

    public void Emit()
    {
        // The object is activated first because a coroutine cannot start on an inactive
        // GameObject.
        gameObject.SetActive(true);
        StartCoroutine(EmitCoroutine());
    }

    IEnumerator EmitCoroutine()
    {
        GlobalFunction.GetAttackWarningS(transform.position, transform.rotation, -1f, distance);

        UpdateDistance(0f);

        yield return new WaitForSeconds(0.8f);

        head.SetActive(true);

        float currentDistance = 0f;
        // Growth moves at moveRate per second. With rate 10 and distance 10, one pass takes about
        // 1 s, and the last step may pass distance slightly.
        while (currentDistance < distance)
        {
            currentDistance += moveRate * Time.deltaTime;
            UpdateDistance(currentDistance);
            yield return null;
        }

        // Shrinking may end a little below zero, so the final UpdateDistance(0) sets an exact zero
        // length.
        while (currentDistance > 0f)
        {
            currentDistance -= moveRate * Time.deltaTime;
            UpdateDistance(currentDistance);
            yield return null;
        }

        UpdateDistance(0f);
        head.SetActive(false);
        gameObject.SetActive(false);
    }

    private void UpdateDistance(float distance)
    {
        line.SetPosition(1, new Vector2(distance, 0f));

        var size = box.size;
        size.x = distance;
        box.size = size;
        // The offset is half the length so the box spans from the pivot to the tip. For example,
        // distance 4 gives size 4 and offset 2.
        box.offset = new Vector2(distance / 2f, 0f);
        
        // Moving the texture offset by the negative length makes the texture look like it travels
        // with the growing end.
        line.material.SetTextureOffset("_MainTex", new Vector2(-distance, 0f));

        head.transform.localPosition = Vector3.right * distance;
    }

    private void OnDestroy()
    {
        line.material.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
    }
}
