// Stand-in for UnityEngine's 2D joints (Joint2D, AnchoredJoint2D, HingeJoint2D, SpringJoint2D, DistanceJoint2D, FixedJoint2D): settings kept, nothing is solved.
namespace UnityEngine
{
    public enum JointLimitState2D { Inactive = 0, LowerLimit = 1, UpperLimit = 2, EqualLimits = 3 }

    public struct JointAngleLimits2D
    {
        float m_LowerAngle, m_UpperAngle;
        public float min { get => m_LowerAngle; set => m_LowerAngle = value; }
        public float max { get => m_UpperAngle; set => m_UpperAngle = value; }
    }

    public struct JointMotor2D
    {
        float m_MotorSpeed, m_MaximumMotorTorque;
        public float motorSpeed { get => m_MotorSpeed; set => m_MotorSpeed = value; }
        public float maxMotorTorque { get => m_MaximumMotorTorque; set => m_MaximumMotorTorque = value; }
    }

    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedRigidBody;
        [SerializeField] bool m_EnableCollision;
        [SerializeField] float m_BreakForce = float.PositiveInfinity;
        [SerializeField] float m_BreakTorque = float.PositiveInfinity;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        public Rigidbody2D connectedBody { get => m_ConnectedRigidBody; set => m_ConnectedRigidBody = value; }
        public bool enableCollision { get => m_EnableCollision; set => m_EnableCollision = value; }
        public float breakForce { get => m_BreakForce; set => m_BreakForce = value; }
        public float breakTorque { get => m_BreakTorque; set => m_BreakTorque = value; }
        public Vector2 reactionForce => Vector2.zero;
        public float reactionTorque => 0f;
        public Vector2 GetReactionForce(float timeStep) => Vector2.zero;
        public float GetReactionTorque(float timeStep) => 0f;
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 m_Anchor;
        [SerializeField] Vector2 m_ConnectedAnchor;
        [SerializeField] bool m_AutoConfigureConnectedAnchor = true;
        public Vector2 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector2 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
        public bool autoConfigureConnectedAnchor { get => m_AutoConfigureConnectedAnchor; set => m_AutoConfigureConnectedAnchor = value; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool m_UseMotor;
        [SerializeField] bool m_UseLimits;
        [SerializeField] JointMotor2D m_Motor;
        [SerializeField] JointAngleLimits2D m_AngleLimits;
        public bool useMotor { get => m_UseMotor; set => m_UseMotor = value; }
        public bool useLimits { get => m_UseLimits; set => m_UseLimits = value; }
        public JointMotor2D motor { get => m_Motor; set => m_Motor = value; }
        public JointAngleLimits2D limits { get => m_AngleLimits; set => m_AngleLimits = value; }
        public JointLimitState2D limitState => m_UseLimits ? (m_AngleLimits.min == m_AngleLimits.max ? JointLimitState2D.EqualLimits : JointLimitState2D.Inactive) : JointLimitState2D.Inactive;
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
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
        [SerializeField] bool m_MaxDistanceOnly;
        public bool autoConfigureDistance { get => m_AutoConfigureDistance; set => m_AutoConfigureDistance = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public bool maxDistanceOnly { get => m_MaxDistanceOnly; set => m_MaxDistanceOnly = value; }
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        [SerializeField] float m_DampingRatio;
        [SerializeField] float m_Frequency;
        public float dampingRatio { get => m_DampingRatio; set => m_DampingRatio = value; }
        public float frequency { get => m_Frequency; set => m_Frequency = value; }
        public float referenceAngle => 0f;
    }
}
