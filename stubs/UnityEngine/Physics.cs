// Plain stand-in for the Unity engine, which can't be had here: 2D colliders, bodies and raycasts. It simulates no bodies.
namespace UnityEngine {
    public class Collider2D : Behaviour { }
    public class CircleCollider2D : Collider2D { }

    public class PolygonCollider2D : Collider2D {
        public Vector2[] points = new Vector2[0];
    }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public bool isKinematic;
    }

    public class Collision2D {
        public GameObject gameObject;
    }

    public struct RaycastHit2D {
        public float distance;
        public Collider2D collider;
    }

    public static class Physics2D {
        // The nearest crossing of the ray with the edges of every active polygon collider; no hit has distance 0, as in the engine.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
            var hit = new RaycastHit2D();
            foreach (var go in Engine.objects)
                if (go.activeInHierarchy && go.GetComponent<PolygonCollider2D>() is PolygonCollider2D col)
                    for (int i = 0; i < col.points.Length; i++) {
                        Vector2 at = col.transform.position, a = col.points[i] + at, b = col.points[(i + 1) % col.points.Length] + at;
                        float ex = b.x - a.x, ey = b.y - a.y, ax = a.x - origin.x, ay = a.y - origin.y;
                        float cross = direction.x * ey - direction.y * ex;
                        if (cross == 0) continue;
                        float t = (ax * ey - ay * ex) / cross, s = (ax * direction.y - ay * direction.x) / cross;
                        if (t >= 0 && t <= distance && s >= 0 && s <= 1 && (hit.collider == null || t < hit.distance))
                            hit = new RaycastHit2D { distance = t, collider = col };
                    }
            return hit;
        }

        /// <summary>
        /// This does nothing here. In Unity it stops the two colliders from colliding with each
        /// other.
        /// </summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { }
    }
}
