// Stand-in for Unity's 2D physics (UnityEngine.Physics2D, Collider2D, CircleCollider2D), not the real library.
// Circles only. Queries skip triggers. Trigger messages go to both objects when a trigger starts or stops
// overlapping another collider; mouse messages go to the non-trigger collider under the pointer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual float Radius => 0;
        internal Vector2 Center => (Vector2)transform.position + offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        /// <summary>
        /// The radius is not scaled by the transform here, unlike Unity, which multiplies it by the
        /// larger of the x and y scales.
        /// </summary>
        internal override float Radius => radius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider2D, Collider2D)> touching = new();
        static Collider2D hovered, pressed;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        /// <summary>Only rays of no length (Vector2.zero): the collider at the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new() { collider = OverlapCircle(origin, 0) };

        public static Collider2D OverlapCircle(Vector2 point, float radius) =>
            Colliders().Where(c => !c.isTrigger && Vector2.Distance(c.Center, point) <= c.Radius + radius)
                .OrderBy(c => Vector2.Distance(c.Center, point)).FirstOrDefault();

        static IEnumerable<Collider2D> Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled);

        internal static void Clear()
        {
            touching.Clear();
            hovered = pressed = null;
        }

        internal static void Tick()
        {
            var overUI = EventSystem.current && EventSystem.current.IsPointerOverGameObject();
            var under = overUI ? null : OverlapCircle(Input.mousePosition, 0);
            if (under != hovered)
            {
                if (hovered) Tell(hovered, "OnMouseExit");
                hovered = under;
                if (under) Tell(under, "OnMouseEnter");
            }
            // Only OnMouseEnter, OnMouseExit and OnMouseUpAsButton are sent; Unity also sends
            // OnMouseDown, OnMouseUp, OnMouseOver and OnMouseDrag.
            if (Input.GetMouseButtonDown(0)) pressed = under;
            if (Input.GetMouseButtonUp(0))
            {
                if (under && under == pressed) Tell(under, "OnMouseUpAsButton");
                pressed = null;
            }

            var all = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // No Rigidbody2D is needed for a trigger pair here; in Unity one of the two must have
            // one.
            foreach (var a in all.Where(c => c.isTrigger))
                foreach (var b in all)
                    if (a != b && !(b.isTrigger && b.GetInstanceID() < a.GetInstanceID())
                        && !ignored[a.gameObject.layer, b.gameObject.layer]
                        && Vector2.Distance(a.Center, b.Center) <= a.Radius + b.Radius)
                        now.Add((a, b));
            foreach (var (a, b) in touching.Except(now))
            {
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in now.Except(touching))
            {
                Tell(a, "OnTriggerEnter2D", b);
                Tell(b, "OnTriggerEnter2D", a);
            }
            touching = now;
        }

        static void Tell(Collider2D collider, string message, params object[] args)
        {
            if (!collider) return;
            foreach (var behaviour in collider.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Send(behaviour, message, args);
        }
    }
}
