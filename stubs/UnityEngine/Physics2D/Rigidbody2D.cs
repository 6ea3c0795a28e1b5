// Stand-in for UnityEngine.Rigidbody2D and its enums: kept state, no simulation; forces change velocity, position and rotation move the transform.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4,
        FreezePosition = FreezePositionX | FreezePositionY, FreezeAll = FreezePosition | FreezeRotation
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;
        [SerializeField] float m_AngularVelocity;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_LinearDrag;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] float m_Inertia = -1f;
        [SerializeField] Vector2 m_CenterOfMass;
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] RigidbodyConstraints2D m_Constraints;
        [SerializeField] bool m_Simulated = true;
        [SerializeField] bool m_UseFullKinematicContacts;
        [SerializeField] bool m_Sleeping;
        [SerializeField] RigidbodyInterpolation2D m_Interpolate;
        [SerializeField] RigidbodySleepMode2D m_SleepingMode = RigidbodySleepMode2D.StartAwake;
        [SerializeField] CollisionDetectionMode2D m_CollisionDetection;
        [SerializeField] PhysicsMaterial2D m_Material;

        /// <summary>
        /// This value is only stored. Nothing here advances the position by it, while Unity's
        /// simulation moves the body every physics step.
        /// </summary>
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 0.0001f); }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public RigidbodyConstraints2D constraints { get => m_Constraints; set => m_Constraints = value; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public bool useFullKinematicContacts { get => m_UseFullKinematicContacts; set => m_UseFullKinematicContacts = value; }
        public RigidbodyInterpolation2D interpolation { get => m_Interpolate; set => m_Interpolate = value; }
        public RigidbodySleepMode2D sleepMode { get => m_SleepingMode; set => m_SleepingMode = value; }
        public CollisionDetectionMode2D collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public float rotation
        {
            get => transform.eulerAngles.z;
            set { var e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); }
        }
        public Vector2 worldCenterOfMass => GetRelativePoint(m_CenterOfMass);

        public float inertia
        {
            get
            {
                if (m_Inertia >= 0f) return m_Inertia;
                var col = GetComponent<Collider2D>();
                if (col is null) return m_Mass;
                var s = col.Shape();
                if (s.circle) return Mathf.Max(0.5f * m_Mass * s.radius * s.radius, 0.0001f);
                var size = s.Bounds(0f).size;
                // Non-circle shapes use the axis-aligned bounding box of their outline. A rotated
                // or non-box collider therefore gets a box estimate, not the inertia Unity
                // computes from the actual shape.
                return Mathf.Max(m_Mass * (size.x * size.x + size.y * size.y) / 12f, 0.0001f);
            }
            set => m_Inertia = value;
        }

        bool TakesForces => m_Simulated && m_BodyType == RigidbodyType2D.Dynamic;

        void ChangeVelocity(Vector2 dv)
        {
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) dv.x = 0f;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) dv.y = 0f;
            m_Velocity += dv;
        }

        void ChangeAngular(float torque, ForceMode2D mode)
        {
            if ((m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0) return;
            m_AngularVelocity += torque / inertia * Mathf.Rad2Deg * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!TakesForces) return;
            m_Sleeping = false;
            // Velocity changes at once by force divided by mass, scaled by Time.fixedDeltaTime in
            // Force mode, whereas Unity accumulates the force and applies it in the next
            // simulation step. For example, a force of (10, 0) on a mass of 2 with a
            // fixedDeltaTime of 0.02 adds 0.1 to velocity.x.
            ChangeVelocity(force / m_Mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f));
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!TakesForces) return;
            AddForce(force, mode);
            var r = position - worldCenterOfMass;
            ChangeAngular(r.x * force.y - r.y * force.x, mode);
        }

        /// <summary>
        /// This sets the transform immediately, whereas Unity moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; }
        public void MoveRotation(float angle) { rotation = angle; }
        public void MoveRotation(Quaternion rotation) { this.rotation = rotation.eulerAngles.z; }

        public void Sleep() { m_Sleeping = true; }
        public void WakeUp() { m_Sleeping = false; }

        public Vector2 GetRelativePoint(Vector2 relativePoint) => position + GetRelativeVector(relativePoint);
        public Vector2 GetRelativeVector(Vector2 relativeVector) => Quaternion.Euler(0f, 0f, rotation) * (Vector3)relativeVector;
        public Vector2 GetPointVelocity(Vector2 point)
        {
            var r = point - worldCenterOfMass;
            float w = m_AngularVelocity * Mathf.Deg2Rad;
            return m_Velocity + new Vector2(-w * r.y, w * r.x);
        }

        public bool OverlapPoint(Vector2 point)
        {
            foreach (var c in GetComponentsInChildren<Collider2D>())
                if (c.enabled && c.attachedRigidbody == this && c.OverlapPoint(point)) return true;
            return false;
        }
    }
}
