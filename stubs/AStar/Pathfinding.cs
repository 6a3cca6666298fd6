// Stand-in for the A* Pathfinding Project: plain stand-in; a path is the straight line from its
// start to its end, delivered to the caller one frame later as a real path search would be.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        internal OnPathDelegate callback;
    }

    /// <summary>A path from one point to another.</summary>
    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;
    }

    /// <summary>How a path's first and last points relate to the asked points (no effect on a straight line).</summary>
    [Serializable]
    public class StartEndModifier
    {
        public enum Exactness
        {
            SnapToNode,
            Original,
            Interpolate,
            ClosestOnNode
        }

        public Exactness exactStartPoint = Exactness.ClosestOnNode;
        public Exactness exactEndPoint = Exactness.ClosestOnNode;
    }

    /// <summary>Asks for paths for its object. A new request replaces one not yet delivered.</summary>
    public class Seeker : MonoBehaviour
    {
        public StartEndModifier startEndModifier = new StartEndModifier();

        [NonSerialized] private ABPath pending;
        [NonSerialized] private int requestFrame;

        /// <summary>The callback gets the path [start, end] in the Update of a later frame.</summary>
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var path = new ABPath { startPoint = start, endPoint = end, callback = callback };
            path.vectorPath.Add(start);
            path.vectorPath.Add(end);
            pending = path;
            requestFrame = Time.frameCount;
            return path;
        }

        void Update()
        {
            if (pending == null || Time.frameCount <= requestFrame) return;
            var path = pending;
            pending = null;
            path.callback?.Invoke(path);
        }
    }
}

/// <summary>
/// The pathfinding system of a scene: `active` is the existing instance, null while there is none.
/// Without graphs, Scan has nothing to do.
/// </summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    static AstarPath()
    {
        EngineHost.AfterReset += () => active = null;
    }

    void Awake()
    {
        if (active == null) active = this;
    }

    void OnDestroy()
    {
        if (active == this) active = null;
    }

    public void Scan() { }
}
