// Stand-in for UnityEngine's 2D colliders (Collider2D and its Box, Circle, Polygon, Edge and Capsule kinds): shape state and world geometry, no contacts.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// 2D collider shapes with world geometry. No contacts or physics step.
    /// </summary>
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] bool m_UsedByEffector;
        [SerializeField] bool m_UsedByComposite;
        [SerializeField] Vector2 m_Offset;
        [SerializeField] PhysicsMaterial2D m_Material;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public bool usedByEffector { get => m_UsedByEffector; set => m_UsedByEffector = value; }
        public bool usedByComposite { get => m_UsedByComposite; set => m_UsedByComposite = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public float friction => m_Material is null ? 0.4f : m_Material.friction;
        public float bounciness => m_Material is null ? 0f : m_Material.bounciness;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; !(t is null); t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds => Shape().Bounds(transform.position.z);
        public bool OverlapPoint(Vector2 point) => Shape().Contains(point);

        internal Vector2 World(Vector2 local) => transform.TransformPoint(offset + local);
        internal float ScaleFactor { get { var s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal virtual Shape2D Shape() => Shape2D.Circle(World(Vector2.zero), 0f);
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Shape2D Shape() => Shape2D.Circle(World(Vector2.zero), m_Radius * ScaleFactor);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] float m_EdgeRadius;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        /// <summary>
        /// edgeRadius is not used in the shape here. In Unity it rounds and enlarges the box.
        /// </summary>
        internal override Shape2D Shape()
        {
            var h = m_Size * 0.5f;
            return Shape2D.Outline(new[] { World(new Vector2(-h.x, -h.y)), World(new Vector2(h.x, -h.y)), World(new Vector2(h.x, h.y)), World(new Vector2(-h.x, h.y)) }, true);
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] CapsuleDirection2D m_Direction;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public CapsuleDirection2D direction { get => m_Direction; set => m_Direction = value; }
        internal override Shape2D Shape()
        {
            const int arc = 12;
            bool vertical = m_Direction == CapsuleDirection2D.Vertical;
            float w = Mathf.Abs(m_Size.x), h = Mathf.Abs(m_Size.y);
            float r = (vertical ? w : h) * 0.5f;
            float half = Mathf.Max(0f, (vertical ? h : w) * 0.5f - r);
            var axis = vertical ? Vector2.up : Vector2.right;
            var side = vertical ? Vector2.right : Vector2.down;
            var pts = new List<Vector2>();
            for (int end = 0; end < 2; end++)
            {
                var c = axis * (end == 0 ? half : -half);
                var start = end == 0 ? side : -side;
                for (int i = 0; i <= arc; i++)
                {
                    float a = Mathf.PI * i / arc;
                    var dir = start * Mathf.Cos(a) + (end == 0 ? axis : -axis) * Mathf.Sin(a);
                    pts.Add(World(c + dir * r));
                }
            }
            return Shape2D.Outline(pts.ToArray(), true);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[][] m_Paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        public Vector2[] points { get => (Vector2[])m_Paths[0].Clone(); set => m_Paths[0] = value is null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].Clone();
        /// <summary>
        /// Only the first path is used for bounds and OverlapPoint, while Unity's collider covers
        /// all paths.
        /// </summary>
        internal override Shape2D Shape()
        {
            var p = m_Paths[0];
            var w = new Vector2[p.Length];
            for (int i = 0; i < p.Length; i++) w[i] = World(p[i]);
            return Shape2D.Outline(w, true);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        [SerializeField] float m_EdgeRadius;
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value is null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        internal override Shape2D Shape()
        {
            var w = new Vector2[m_Points.Length];
            for (int i = 0; i < w.Length; i++) w[i] = World(m_Points[i]);
            return Shape2D.Outline(w, false, m_EdgeRadius * ScaleFactor);
        }
    }
}
