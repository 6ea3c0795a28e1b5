using UnityEngine;

namespace UnityChan
{
    //
    // 揺れ物（髪・服）のボーンを管理するコンポーネント
    //
    // Secondary motion of hanging parts (hair, cape). Each bone's tip trails the body's motion and springs back
    // toward the bone's rest direction (boneAxis). A bone takes stiffnessForce scaled by stiffnessCurve at its
    // place in the chain; a negative stiffness pulls toward the mirrored rest, which is how a flipped fighter
    // keeps its hair hanging the right way. UpdateStiffnessForce applies a changed stiffnessForce to the bones.
    public class SpringManager : MonoBehaviour
    {
        public float stiffnessForce = 0.01f;
        public AnimationCurve stiffnessCurve;
        public float dragForce = 0.4f;
        public Vector3 boneAxis = Vector3.down;
        public float springLength = 0.5f;
        public Transform[] springBones = new Transform[0];

        private float[] stiffness;
        private Quaternion[] restRotation;
        private Vector3[] currTipPos, prevTipPos;

        void Start()
        {
            restRotation = new Quaternion[springBones.Length];
            currTipPos = new Vector3[springBones.Length];
            prevTipPos = new Vector3[springBones.Length];
            for (int i = 0; i < springBones.Length; i++)
            {
                restRotation[i] = springBones[i].localRotation;
                currTipPos[i] = prevTipPos[i] = springBones[i].TransformPoint(boneAxis * springLength);
            }
            UpdateStiffnessForce();
        }

        public void UpdateStiffnessForce()
        {
            stiffness = new float[springBones.Length];
            for (int i = 0; i < springBones.Length; i++)
            {
                float scale = stiffnessCurve != null && stiffnessCurve.length > 0 ? stiffnessCurve.Evaluate((float)i / springBones.Length) : 1f;
                stiffness[i] = stiffnessForce * scale;
            }
        }

        void LateUpdate()
        {
            float sqrDt = Time.deltaTime * Time.deltaTime;
            if (sqrDt <= 0 || currTipPos == null)
                return;

            for (int i = 0; i < springBones.Length; i++)
            {
                Transform bone = springBones[i];
                bone.localRotation = restRotation[i];

                // Verlet step: stiffness toward the rest direction, drag against the last move.
                Vector3 force = bone.rotation * (boneAxis * stiffness[i]) / sqrDt;
                force += (prevTipPos[i] - currTipPos[i]) * dragForce / sqrDt;
                Vector3 temp = currTipPos[i];
                currTipPos[i] = (currTipPos[i] - prevTipPos[i]) + currTipPos[i] + force * sqrDt;
                currTipPos[i] = (currTipPos[i] - bone.position).normalized * springLength + bone.position;
                prevTipPos[i] = temp;

                bone.rotation = Quaternion.FromToRotation(bone.TransformDirection(boneAxis), currTipPos[i] - bone.position) * bone.rotation;
            }
        }
    }
}
