// Stand-in geometry behind the physics stand-ins (Unity is not available here): oriented boxes and capsules (spheres and circles are capsules of zero length).
using System;

namespace UnityEngine
{
    internal struct PhysicsShape
    {
        internal bool IsBox;
        internal bool Is2D;
        internal Vector3 Center;
        internal Vector3 AxisX;
        internal Vector3 AxisY;
        internal Vector3 AxisZ;
        internal Vector3 Half;
        internal Vector3 P0;
        internal Vector3 P1;
        internal float Radius;

        internal static PhysicsShape Box(Vector3 center, Vector3 axisX, Vector3 axisY, Vector3 axisZ, Vector3 half, bool is2D)
        {
            return new PhysicsShape { IsBox = true, Is2D = is2D, Center = center, AxisX = axisX, AxisY = axisY, AxisZ = axisZ, Half = half };
        }

        internal static PhysicsShape Capsule(Vector3 p0, Vector3 p1, float radius, bool is2D)
        {
            return new PhysicsShape { Is2D = is2D, Center = (p0 + p1) * 0.5f, P0 = p0, P1 = p1, Radius = radius };
        }

        internal static PhysicsShape Box2D(Transform t, Vector2 offset, Vector2 size)
        {
            Vector3 scale = t.lossyScale;
            Vector3 center = Geo.Flat(t.TransformPoint(new Vector3(offset.x, offset.y, 0f)));
            Vector3 ax = t.rotation * new Vector3(1f, 0f, 0f);
            float angle = MathF.Atan2(ax.y, ax.x);
            Vector3 axisX = new Vector3(MathF.Cos(angle), MathF.Sin(angle), 0f);
            Vector3 axisY = new Vector3(-MathF.Sin(angle), MathF.Cos(angle), 0f);
            Vector3 half = new Vector3(MathF.Abs(size.x * scale.x) * 0.5f, MathF.Abs(size.y * scale.y) * 0.5f, 1e6f);
            return Box(center, axisX, axisY, new Vector3(0f, 0f, 1f), half, true);
        }

        internal static PhysicsShape Circle2D(Transform t, Vector2 offset, float radius)
        {
            Vector3 scale = t.lossyScale;
            Vector3 center = Geo.Flat(t.TransformPoint(new Vector3(offset.x, offset.y, 0f)));
            float r = radius * MathF.Max(MathF.Abs(scale.x), MathF.Abs(scale.y));
            return Capsule(center, center, r, true);
        }

        internal static PhysicsShape Box3D(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 scale = t.lossyScale;
            Quaternion rot = t.rotation;
            Vector3 half = new Vector3(MathF.Abs(size.x * scale.x) * 0.5f, MathF.Abs(size.y * scale.y) * 0.5f, MathF.Abs(size.z * scale.z) * 0.5f);
            return Box(t.TransformPoint(center), rot * new Vector3(1f, 0f, 0f), rot * new Vector3(0f, 1f, 0f), rot * new Vector3(0f, 0f, 1f), half, false);
        }

        internal static PhysicsShape Capsule3D(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = t.lossyScale;
            float sx = MathF.Abs(s.x), sy = MathF.Abs(s.y), sz = MathF.Abs(s.z);
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? MathF.Max(sy, sz) : direction == 2 ? MathF.Max(sx, sy) : MathF.Max(sx, sz);
            float r = radius * across;
            float segHalf = MathF.Max(height * along * 0.5f - r, 0f);
            Vector3 axis = t.rotation * (direction == 0 ? new Vector3(1f, 0f, 0f) : direction == 2 ? new Vector3(0f, 0f, 1f) : new Vector3(0f, 1f, 0f));
            Vector3 c = t.TransformPoint(center);
            return Capsule(c - axis * segHalf, c + axis * segHalf, r, false);
        }

        internal static PhysicsShape Sphere3D(Transform t, Vector3 center, float radius)
        {
            Vector3 s = t.lossyScale;
            float r = radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z)));
            Vector3 c = t.TransformPoint(center);
            return Capsule(c, c, r, false);
        }

        internal Vector3 ToLocal(Vector3 p)
        {
            Vector3 d = p - Center;
            return new Vector3(Geo.Dot(d, AxisX), Geo.Dot(d, AxisY), Geo.Dot(d, AxisZ));
        }

        internal Vector3 ToWorld(Vector3 local)
        {
            return Center + AxisX * local.x + AxisY * local.y + AxisZ * local.z;
        }

        internal Vector3 ClampToBox(Vector3 p)
        {
            Vector3 l = ToLocal(p);
            return ToWorld(new Vector3(Math.Clamp(l.x, -Half.x, Half.x), Math.Clamp(l.y, -Half.y, Half.y), Math.Clamp(l.z, -Half.z, Half.z)));
        }

        // Signed distance from p to the shape (negative inside).
        internal float Distance(Vector3 p)
        {
            if (!IsBox)
            {
                return Geo.Length(p - Geo.ClosestOnSegment(P0, P1, p)) - Radius;
            }
            Vector3 l = ToLocal(p);
            float qx = MathF.Abs(l.x) - Half.x, qy = MathF.Abs(l.y) - Half.y, qz = MathF.Abs(l.z) - Half.z;
            float outside = Geo.Length(new Vector3(MathF.Max(qx, 0f), MathF.Max(qy, 0f), MathF.Max(qz, 0f)));
            return outside + MathF.Min(MathF.Max(qx, MathF.Max(qy, qz)), 0f);
        }

        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (Distance(p) <= 0f)
            {
                return p;
            }
            if (IsBox)
            {
                return ClampToBox(p);
            }
            Vector3 q = Geo.ClosestOnSegment(P0, P1, p);
            return q + Geo.Normalize(p - q) * Radius;
        }

        // Penetration of a into b: depth > 0 when overlapping (negative: separation), normal points from b to a.
        internal static float Contact(PhysicsShape a, PhysicsShape b, out Vector3 normal)
        {
            if (!a.IsBox && !b.IsBox)
            {
                Geo.SegmentSegment(a.P0, a.P1, b.P0, b.P1, out Vector3 ca, out Vector3 cb);
                Vector3 d = ca - cb;
                float len = Geo.Length(d);
                normal = len > 1e-6f ? d * (1f / len) : Geo.Fallback(a.Center - b.Center);
                return a.Radius + b.Radius - len;
            }
            if (a.IsBox && b.IsBox)
            {
                return BoxBox(a, b, out normal);
            }
            if (a.IsBox)
            {
                float depth = BoxCapsule(a, b, out Vector3 n);
                normal = n * -1f;
                return depth;
            }
            return BoxCapsule(b, a, out normal);
        }

        // normal points from the box to the capsule.
        private static float BoxCapsule(PhysicsShape box, PhysicsShape cap, out Vector3 normal)
        {
            float lo = 0f, hi = 1f;
            if (Geo.Length(cap.P1 - cap.P0) > 1e-6f)
            {
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) * 0.382f, m2 = lo + (hi - lo) * 0.618f;
                    if (SegmentBoxGap(box, cap, m1) < SegmentBoxGap(box, cap, m2))
                    {
                        hi = m2;
                    }
                    else
                    {
                        lo = m1;
                    }
                }
            }
            Vector3 s = Geo.Lerp(cap.P0, cap.P1, (lo + hi) * 0.5f);
            Vector3 c = box.ClampToBox(s);
            float dist = Geo.Length(s - c);
            if (dist > 1e-5f)
            {
                normal = (s - c) * (1f / dist);
                return cap.Radius - dist;
            }
            float best = float.PositiveInfinity;
            normal = new Vector3(0f, 1f, 0f);
            for (int i = 0; i < (box.Is2D ? 2 : 3); i++)
            {
                Vector3 n = i == 0 ? box.AxisX : i == 1 ? box.AxisY : box.AxisZ;
                float h = i == 0 ? box.Half.x : i == 1 ? box.Half.y : box.Half.z;
                float p0 = Geo.Dot(cap.P0 - box.Center, n), p1 = Geo.Dot(cap.P1 - box.Center, n);
                float up = h - (MathF.Min(p0, p1) - cap.Radius);
                float down = MathF.Max(p0, p1) + cap.Radius + h;
                if (up < best)
                {
                    best = up;
                    normal = n;
                }
                if (down < best)
                {
                    best = down;
                    normal = n * -1f;
                }
            }
            return best;
        }

        private static float SegmentBoxGap(PhysicsShape box, PhysicsShape cap, float t)
        {
            Vector3 s = Geo.Lerp(cap.P0, cap.P1, t);
            return Geo.Length(s - box.ClampToBox(s));
        }

        private static float BoxBox(PhysicsShape a, PhysicsShape b, out Vector3 normal)
        {
            Vector3 d = a.Center - b.Center;
            float best = float.PositiveInfinity;
            normal = new Vector3(0f, 1f, 0f);
            int count = a.Is2D ? 2 : 3;
            for (int k = 0; k < 2 * count + (a.Is2D ? 0 : 9); k++)
            {
                Vector3 n;
                if (k < count)
                {
                    n = a.Axis(k);
                }
                else if (k < 2 * count)
                {
                    n = b.Axis(k - count);
                }
                else
                {
                    n = Geo.Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
                    float len = Geo.Length(n);
                    if (len < 1e-5f)
                    {
                        continue;
                    }
                    n = n * (1f / len);
                }
                float dist = Geo.Dot(d, n);
                float overlap = a.Extent(n) + b.Extent(n) - MathF.Abs(dist);
                if (overlap < best)
                {
                    best = overlap;
                    normal = dist >= 0f ? n : n * -1f;
                }
            }
            return best;
        }

        private Vector3 Axis(int i)
        {
            return i == 0 ? AxisX : i == 1 ? AxisY : AxisZ;
        }

        private float Extent(Vector3 n)
        {
            float e = MathF.Abs(Geo.Dot(AxisX, n)) * Half.x + MathF.Abs(Geo.Dot(AxisY, n)) * Half.y;
            return Is2D ? e : e + MathF.Abs(Geo.Dot(AxisZ, n)) * Half.z;
        }

        // Distance along the (unit) direction to the first point of the shape; 0 when the origin is inside.
        internal bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out bool startsInside)
        {
            distance = 0f;
            // Counting an origin inside the shape as a hit differs from Unity's Physics.Raycast,
            // which does not detect colliders that contain the ray's origin. startsInside lets
            // callers tell such hits apart.
            startsInside = Distance(origin) <= 0f;
            if (startsInside)
            {
                return true;
            }
            if (IsBox)
            {
                Vector3 o = ToLocal(origin);
                Vector3 d = new Vector3(Geo.Dot(dir, AxisX), Geo.Dot(dir, AxisY), Geo.Dot(dir, AxisZ));
                float tMin = 0f, tMax = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                    float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float h = i == 0 ? Half.x : i == 1 ? Half.y : Half.z;
                    if (MathF.Abs(di) < 1e-9f)
                    {
                        if (MathF.Abs(oi) > h)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                    tMin = MathF.Max(tMin, MathF.Min(t1, t2));
                    tMax = MathF.Min(tMax, MathF.Max(t1, t2));
                    if (tMin > tMax)
                    {
                        return false;
                    }
                }
                distance = tMin;
                return true;
            }
            float t = 0f;
            for (int i = 0; i < 512 && t <= maxDistance; i++)
            {
                float s = Distance(origin + dir * t);
                if (s < 1e-5f)
                {
                    distance = t;
                    return true;
                }
                t += s;
            }
            return false;
        }
    }

    internal static class Geo
    {
        internal static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        internal static float Length(Vector3 a)
        {
            return MathF.Sqrt(Dot(a, a));
        }

        internal static Vector3 Normalize(Vector3 a)
        {
            float len = Length(a);
            return len > 1e-9f ? a * (1f / len) : new Vector3(0f, 0f, 0f);
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        internal static Vector3 Fallback(Vector3 d)
        {
            return Length(d) > 1e-6f ? Normalize(d) : new Vector3(0f, 1f, 0f);
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = Dot(ab, ab);
            if (len2 < 1e-12f)
            {
                return a;
            }
            return a + ab * Math.Clamp(Dot(p - a, ab) / len2, 0f, 1f);
        }

        internal static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f)
            {
                s = 0f;
                t = 0f;
            }
            else if (a < 1e-12f)
            {
                s = 0f;
                t = Math.Clamp(f / e, 0f, 1f);
            }
            else
            {
                float c = Dot(d1, r);
                if (e < 1e-12f)
                {
                    t = 0f;
                    s = Math.Clamp(-c / a, 0f, 1f);
                }
                else
                {
                    float b = Dot(d1, d2), denom = a * e - b * b;
                    s = denom > 1e-12f ? Math.Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Math.Clamp(-c / a, 0f, 1f);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Math.Clamp((b - c) / a, 0f, 1f);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }
    }
}
