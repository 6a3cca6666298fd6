using UnityEngine;

/// <summary>
/// Lightning drawn as a LineRenderer between two points. The texture is tiled once every
/// tileLength units of the line, so a longer bolt repeats it instead of stretching it, and it
/// scrolls along the line at scrollSpeed tiles per second.
/// </summary>
public class UVChainLightning : MonoBehaviour
{
    public float tileLength = 1f;
    public float scrollSpeed = 4f;

    private LineRenderer line;
    private float uvOffset;

    private void Awake()
    {
        line = GetComponent<LineRenderer>();
        if (line == null)
        {
            line = GetComponentInChildren<LineRenderer>(true);
        }
    }

    /// <summary>
    /// Stretches the bolt from start to end, both in world space.
    /// </summary>
    public void SetPos(Vector3 start, Vector3 end)
    {
        if (line == null)
        {
            return;
        }
        line.positionCount = 2;
        line.SetPosition(0, start);
        line.SetPosition(1, end);
        if (line.material != null && tileLength > 0)
        {
            line.material.mainTextureScale = new Vector2(Vector3.Distance(start, end) / tileLength, 1f);
        }
    }

    private void Update()
    {
        if (line == null || line.material == null)
        {
            return;
        }
        // Kept within one tile so the offset never grows without bound.
        uvOffset -= scrollSpeed * Time.deltaTime;
        uvOffset -= Mathf.Floor(uvOffset);
        line.material.mainTextureOffset = new Vector2(uvOffset, 0f);
    }
}
