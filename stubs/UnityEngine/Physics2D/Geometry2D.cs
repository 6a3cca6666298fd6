// Stand-in for UnityEngine (2D physics geometry): plain stand-in; the shape math behind Physics2D,
// where every collider is a convex core (a point, a segment or a quad) grown by a radius.
using System;

namespace UnityEngine
{
    // A world-space shape: circle = 1 point + radius, capsule = segment + radius, box = 4 corners.
    internal struct Shape2D
    {
        public Vector2 p0, p1, p2, p3;
        public int count;
        public float radius;

        public Vector2 this[int i]
        {
            get { switch (i) { case 0: return p0; case 1: return p1; case 2: return p2; default: return p3; } }
        }

        public static Shape2D Circle(Vector2 c, float r)
        {
            var s = new Shape2D(); s.p0 = c; s.count = 1; s.radius = r; return s;
        }

        public static Shape2D Capsule(Vector2 a, Vector2 b, float r)
        {
            if ((a - b).sqrMagnitude < 1e-12f) return Circle((a + b) * 0.5f, r);
            var s = new Shape2D(); s.p0 = a; s.p1 = b; s.count = 2; s.radius = r; return s;
        }

        public static Shape2D Box(Vector2 c, Vector2 ax, Vector2 ay, float hx, float hy)
        {
            var s = new Shape2D();
            s.p0 = c - ax * hx - ay * hy; s.p1 = c + ax * hx - ay * hy;
            s.p2 = c + ax * hx + ay * hy; s.p3 = c - ax * hx + ay * hy;
            s.count = 4; s.radius = 0f;
            return s;
        }

        public Shape2D Moved(Vector2 d)
        {
            var s = this; s.p0 += d; s.p1 += d; s.p2 += d; s.p3 += d; return s;
        }

        public Vector2 Center
        {
            get
            {
                Vector2 sum = Vector2.zero;
                for (int i = 0; i < count; i++) sum += this[i];
                return sum / count;
            }
        }

        public void GetAabb(out Vector2 min, out Vector2 max)
        {
            min = p0; max = p0;
            for (int i = 1; i < count; i++) { min = Vector2.Min(min, this[i]); max = Vector2.Max(max, this[i]); }
            Vector2 r = new Vector2(radius, radius);
            min -= r; max += r;
        }
    }

    internal static class Geometry2D
    {
        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
        static Vector2 Perp(Vector2 v) { return new Vector2(-v.y, v.x); }

        static int SegmentCount(Shape2D s) { return s.count <= 2 ? 1 : s.count; }

        static void Segment(Shape2D s, int i, out Vector2 a, out Vector2 b)
        {
            if (s.count == 1) { a = s.p0; b = s.p0; return; }
            a = s[i]; b = s[(i + 1) % s.count];
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float l2 = ab.sqrMagnitude;
            if (l2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector2.Dot(p - a, ab) / l2);
        }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2 at)
        {
            at = a;
            Vector2 r = b - a, q = d - c;
            float den = Cross(r, q);
            if (Math.Abs(den) < 1e-12f) return false;
            float t = Cross(c - a, q) / den, u = Cross(c - a, r) / den;
            if (t < 0f || t > 1f || u < 0f || u > 1f) return false;
            at = a + r * t;
            return true;
        }

        // Point inside a convex quad (either winding, border included).
        static bool Contains(Shape2D s, Vector2 p)
        {
            if (s.count < 3) return false;
            bool pos = false, neg = false;
            for (int i = 0; i < s.count; i++)
            {
                Vector2 a = s[i], b = s[(i + 1) % s.count];
                float c = Cross(b - a, p - a);
                if (c > 1e-7f) pos = true; else if (c < -1e-7f) neg = true;
                if (pos && neg) return false;
            }
            return true;
        }

        // Distance between the cores (0 when they intersect) and the closest points on each.
        internal static float CoreDistance(Shape2D a, Shape2D b, out Vector2 pa, out Vector2 pb)
        {
            pa = a.p0; pb = b.p0;
            if (Contains(b, a.p0)) { pb = a.p0; return 0f; }
            if (Contains(a, b.p0)) { pa = b.p0; return 0f; }
            float best = float.PositiveInfinity;
            int na = SegmentCount(a), nb = SegmentCount(b);
            for (int i = 0; i < na; i++)
            {
                Vector2 a0, a1; Segment(a, i, out a0, out a1);
                for (int j = 0; j < nb; j++)
                {
                    Vector2 b0, b1; Segment(b, j, out b0, out b1);
                    Vector2 at;
                    if (SegmentsCross(a0, a1, b0, b1, out at)) { pa = at; pb = at; return 0f; }
                    Try(a0, ClosestOnSegment(a0, b0, b1), ref best, ref pa, ref pb);
                    Try(a1, ClosestOnSegment(a1, b0, b1), ref best, ref pa, ref pb);
                    Try(ClosestOnSegment(b0, a0, a1), b0, ref best, ref pa, ref pb);
                    Try(ClosestOnSegment(b1, a0, a1), b1, ref best, ref pa, ref pb);
                }
            }
            return (float)Math.Sqrt(best);
        }

        static void Try(Vector2 qa, Vector2 qb, ref float best, ref Vector2 pa, ref Vector2 pb)
        {
            float d2 = (qa - qb).sqrMagnitude;
            if (d2 < best) { best = d2; pa = qa; pb = qb; }
        }

        internal static bool Overlaps(Shape2D a, Shape2D b)
        {
            return Overlaps(a, b, 0f);
        }

        // True when the shapes overlap or lie within skin of each other.
        internal static bool Overlaps(Shape2D a, Shape2D b, float skin)
        {
            Vector2 pa, pb;
            return CoreDistance(a, b, out pa, out pb) <= a.radius + b.radius + skin;
        }

        static Vector2 Support(Shape2D s, Vector2 dir)
        {
            Vector2 best = s.p0;
            float bd = Vector2.Dot(best, dir);
            for (int i = 1; i < s.count; i++)
            {
                float d = Vector2.Dot(s[i], dir);
                if (d > bd) { bd = d; best = s[i]; }
            }
            return best;
        }

        static void Project(Shape2D s, Vector2 axis, out float min, out float max)
        {
            min = max = Vector2.Dot(s.p0, axis);
            for (int i = 1; i < s.count; i++)
            {
                float d = Vector2.Dot(s[i], axis);
                if (d < min) min = d; if (d > max) max = d;
            }
            min -= s.radius; max += s.radius;
        }

        // How far a must move along normal (pointing from b to a) to separate; depth <= 0 when apart.
        internal static void Penetration(Shape2D a, Shape2D b, out Vector2 normal, out float depth, out Vector2 point)
        {
            Vector2 pa, pb;
            float d = CoreDistance(a, b, out pa, out pb);
            if (d > 1e-6f)
            {
                normal = (pa - pb) / d;
                depth = a.radius + b.radius - d;
                point = ((pa - normal * a.radius) + (pb + normal * b.radius)) * 0.5f;
                return;
            }
            // Cores intersect: separating axis with the least overlap.
            float best = float.PositiveInfinity;
            normal = Vector2.up;
            TestAxes(a, a, b, ref best, ref normal);
            TestAxes(b, a, b, ref best, ref normal);
            if (float.IsPositiveInfinity(best))
            {
                Vector2 c = a.Center - b.Center;
                normal = c.sqrMagnitude > 1e-12f ? c.normalized : Vector2.up;
                best = a.radius + b.radius;
            }
            depth = best;
            point = Support(a, -normal) - normal * a.radius + normal * (depth * 0.5f);
        }

        static void TestAxes(Shape2D src, Shape2D a, Shape2D b, ref float best, ref Vector2 normal)
        {
            if (src.count < 2) return;
            int n = SegmentCount(src);
            for (int i = 0; i < n; i++)
            {
                Vector2 s0, s1; Segment(src, i, out s0, out s1);
                Vector2 e = s1 - s0;
                if (e.sqrMagnitude < 1e-12f) continue;
                e = e.normalized;
                TestAxis(Perp(e), a, b, ref best, ref normal);
                if (src.count == 2) TestAxis(e, a, b, ref best, ref normal);
            }
        }

        static void TestAxis(Vector2 axis, Shape2D a, Shape2D b, ref float best, ref Vector2 normal)
        {
            float amin, amax, bmin, bmax;
            Project(a, axis, out amin, out amax);
            Project(b, axis, out bmin, out bmax);
            float up = bmax - amin, down = amax - bmin;
            if (up < best) { best = up; normal = axis; }
            if (down < best) { best = down; normal = -axis; }
        }

        // Ray (castRadius 0) or swept circle against a shape. dir is normalized (or zero with maxDist 0).
        internal static bool CastAgainst(Shape2D s, float castRadius, Vector2 origin, Vector2 dir, float maxDist,
                                         out float t, out Vector2 normal)
        {
            float r = s.radius + castRadius;
            t = 0f;
            normal = -dir;
            Vector2 pa, pb;
            float d0 = CoreDistance(Shape2D.Circle(origin, 0f), s, out pa, out pb);
            if (d0 <= r)
            {
                if (dir == Vector2.zero)
                {
                    Vector2 away = origin - pb;
                    normal = away.sqrMagnitude > 1e-12f ? away.normalized : Vector2.up;
                }
                return true;
            }
            if (maxDist <= 0f) return false;
            float best = float.PositiveInfinity;
            if (r > 0f)
            {
                for (int i = 0; i < s.count; i++)
                {
                    float ti;
                    if (RayCircle(origin, dir, s[i], r, out ti) && ti < best)
                    {
                        best = ti;
                        normal = (origin + dir * ti - s[i]).normalized;
                    }
                }
            }
            if (s.count >= 2)
            {
                int n = SegmentCount(s);
                for (int i = 0; i < n; i++)
                {
                    Vector2 a, b; Segment(s, i, out a, out b);
                    Vector2 e = b - a;
                    if (e.sqrMagnitude < 1e-12f) continue;
                    Vector2 nrm = Perp(e).normalized;
                    if (Vector2.Dot(nrm, dir) > 0f) nrm = -nrm;
                    float ti;
                    if (RaySegment(origin, dir, a + nrm * r, b + nrm * r, out ti) && ti < best)
                    {
                        best = ti;
                        normal = nrm;
                    }
                }
            }
            if (best > maxDist) return false;
            t = best;
            return true;
        }

        static bool RayCircle(Vector2 o, Vector2 dir, Vector2 c, float r, out float t)
        {
            t = 0f;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, dir), cc = Vector2.Dot(m, m) - r * r;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            return true;
        }

        static bool RaySegment(Vector2 o, Vector2 dir, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 q = b - a;
            float den = Cross(dir, q);
            if (Math.Abs(den) < 1e-12f) return false;
            float ti = Cross(a - o, q) / den, u = Cross(a - o, dir) / den;
            if (ti < 0f || u < 0f || u > 1f) return false;
            t = ti;
            return true;
        }
    }
}
