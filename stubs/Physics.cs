// Stand-in for the Unity engine: 2D trigger physics with boxes and circles around their transforms,
// velocities, and ray casts against 3D boxes. No gravity and no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual Vector2 HalfSize => new Vector2();

        internal virtual float Radius => 0;

        /// <summary>
        /// Both shapes are rounded boxes, so two overlap when the distance between their centres is
        /// within the summed box, rounded by the summed radii.
        /// </summary>
        internal static bool Overlap(Vector2 centre, Collider2D a, Vector2 otherCentre, Vector2 halfSize, float radius)
        {
            float x = Math.Max(Math.Abs(centre.x - otherCentre.x) - a.HalfSize.x - halfSize.x, 0);
            float y = Math.Max(Math.Abs(centre.y - otherCentre.y) - a.HalfSize.y - halfSize.y, 0);
            return x * x + y * y <= (a.Radius + radius) * (a.Radius + radius);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Half the size, with no scale, rotation or offset applied, unlike Unity, where the
        /// transform's scale and rotation and the collider's offset shape the box.
        /// </summary>
        internal override Vector2 HalfSize => size / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> pairs = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Active().Where(c => Collider2D.Overlap(c.transform.position, c, point, new Vector2(), radius)).ToArray();
        }

        private static List<Collider2D> Active()
        {
            return Engine.Live<Collider2D>().Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// One physics step: velocities move their objects, then each overlapping pair on different
        /// objects gets OnTriggerEnter2D, then OnTriggerStay2D, and OnTriggerExit2D when they part.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            List<Collider2D> colliders = Active();
            Vector2[] centres = colliders.Select(c => (Vector2)c.transform.position).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Any two enabled colliders on different objects trade trigger messages here,
                    // with no Rigidbody2D and no trigger flag needed, unlike Unity, which needs
                    // both.
                    if (a.gameObject != b.gameObject && Collider2D.Overlap(centres[i], a, centres[j], b.HalfSize, b.Radius))
                    {
                        touching.Add((a, b));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in touching)
            {
                string message = pairs.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Engine.Send(a.gameObject, message, b);
                Engine.Send(b.gameObject, message, a);
            }
            foreach ((Collider2D a, Collider2D b) in pairs.Where(p => !touching.Contains(p) && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy))
            {
                Engine.Send(a.gameObject, "OnTriggerExit2D", b);
                Engine.Send(b.gameObject, "OnTriggerExit2D", a);
            }
            pairs.Clear();
            pairs.UnionWith(touching);
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        /// <summary>
        /// True when the ray hits an active 3D box.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction)
        {
            // A ray that starts inside a box counts as a hit here, because near stays 0, unlike
            // Unity, which does not report colliders that contain the ray's origin.
            return Engine.Live<BoxCollider>().Any(box => Hits(origin, direction, box.transform.position, box.size / 2));
        }

        private static bool Hits(Vector3 origin, Vector3 direction, Vector3 centre, Vector3 half)
        {
            float near = 0, far = float.PositiveInfinity;
            float[] o = { origin.x - centre.x, origin.y - centre.y, origin.z - centre.z };
            float[] d = { direction.x, direction.y, direction.z };
            float[] h = { half.x, half.y, half.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (Math.Abs(o[i]) > h[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far;
        }
    }
}
