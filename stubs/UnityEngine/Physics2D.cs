// Stand-in for UnityEngine.Physics2D, RaycastHit2D, Collider2D and BoxCollider2D. There is no
// layout, so the point query answers with the BoxCollider2D of the object the host taps, when that
// collider is enabled and its object active.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public struct RaycastHit2D
    {
        private Collider2D m_collider;

        internal RaycastHit2D(Collider2D collider)
        {
            m_collider = collider;
        }

        public Collider2D collider
        {
            get { return m_collider; }
        }
    }

    public static class Physics2D
    {
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results)
        {
            GameObject target = Input.TouchTarget;
            if (target == null || !target.activeInHierarchy || results.Length == 0)
            {
                return 0;
            }
            BoxCollider2D collider = target.GetComponent<BoxCollider2D>();
            if (collider == null || !collider.enabled)
            {
                return 0;
            }
            results[0] = new RaycastHit2D(collider);
            return 1;
        }
    }
}
