// Stand-in for UnityEngine's 2D joints (Joint2D, AnchoredJoint2D, HingeJoint2D, SpringJoint2D, DistanceJoint2D, FixedJoint2D): settings kept, nothing is solved.
namespace UnityEngine
{
    public struct JointAngleLimits2D
    {
        float m_LowerAngle, m_UpperAngle;
        public float min { get => m_LowerAngle; set => m_LowerAngle = value; }
        public float max { get => m_UpperAngle; set => m_UpperAngle = value; }
    }

    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedRigidBody;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        public Rigidbody2D connectedBody { get => m_ConnectedRigidBody; set => m_ConnectedRigidBody = value; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 m_Anchor;
        [SerializeField] Vector2 m_ConnectedAnchor;
        public Vector2 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector2 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool m_UseLimits;
        [SerializeField] JointAngleLimits2D m_AngleLimits;
        public bool useLimits { get => m_UseLimits; set => m_UseLimits = value; }
        public JointAngleLimits2D limits { get => m_AngleLimits; set => m_AngleLimits = value; }
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        /// <summary>
        /// With autoConfigureDistance on, Unity works out the distance from the connected anchors
        /// itself. In this stub both the flag and the distance are only stored, and no joint ever
        /// pulls on a body.
        /// </summary>
        [SerializeField] bool m_AutoConfigureDistance = true;
        [SerializeField] float m_Distance = 1f;
        [SerializeField] float m_DampingRatio;
        [SerializeField] float m_Frequency = 1f;
        public bool autoConfigureDistance { get => m_AutoConfigureDistance; set => m_AutoConfigureDistance = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float dampingRatio { get => m_DampingRatio; set => m_DampingRatio = value; }
        public float frequency { get => m_Frequency; set => m_Frequency = value; }
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool m_AutoConfigureDistance = true;
        [SerializeField] float m_Distance = 1f;
        public bool autoConfigureDistance { get => m_AutoConfigureDistance; set => m_AutoConfigureDistance = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        [SerializeField] float m_DampingRatio;
        [SerializeField] float m_Frequency;
        public float dampingRatio { get => m_DampingRatio; set => m_DampingRatio = value; }
        public float frequency { get => m_Frequency; set => m_Frequency = value; }
    }
}
