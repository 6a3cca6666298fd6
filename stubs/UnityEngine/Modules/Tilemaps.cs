// Stand-in for UnityEngine.Grid/GridLayout and UnityEngine.Tilemaps: plain stand-in that runs the
// game headless. Cell maths is real. Tiles are not kept one by one: a tilemap is filled within its
// bounds (origin and size, the scene's data; none unless set), since scenes are not written.

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public Vector3 cellSize
        {
            get { return CellSize(); }
        }

        internal virtual Vector3 CellSize()
        {
            return Vector3.one;
        }

        // The cell holding a world point: local position divided by the cell size, floored.
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = transform.InverseTransformPoint(worldPosition);
            Vector3 size = cellSize;
            return new Vector3Int(
                Mathf.FloorToInt(size.x != 0f ? local.x / size.x : 0f),
                Mathf.FloorToInt(size.y != 0f ? local.y / size.y : 0f),
                Mathf.FloorToInt(size.z != 0f ? local.z / size.z : 0f));
        }
    }

    public class Grid : GridLayout
    {
        [SerializeField] private Vector3 m_CellSize = Vector3.one;

        internal override Vector3 CellSize()
        {
            return m_CellSize;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : GridLayout
    {
        // A tilemap uses the cell size of the Grid it sits under.
        internal override Vector3 CellSize()
        {
            var grid = GetComponentInParent<Grid>();
            return grid != null ? grid.CellSize() : Vector3.one;
        }

        // The scene's data: scenes are not written, so whoever plays the scene's part sets them.
#pragma warning disable CS0649
        [SerializeField] private Vector3Int m_Origin;
        [SerializeField] private Vector3Int m_Size;
#pragma warning restore CS0649

        public bool HasTile(Vector3Int position)
        {
            return position.x >= m_Origin.x && position.x < m_Origin.x + m_Size.x
                && position.y >= m_Origin.y && position.y < m_Origin.y + m_Size.y
                && position.z >= m_Origin.z && position.z < m_Origin.z + Mathf.Max(1, m_Size.z);
        }
    }
}
