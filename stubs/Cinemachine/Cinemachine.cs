// Stand-in for Cinemachine 2.x (virtual camera, target group, extensions, impulse source): plain state. No camera
// pipeline runs; a caller may run an extension's stage by hand with InvokePostPipelineStageCallback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;
        public static LensSettings Default => new LensSettings { FieldOfView = 40f, OrthographicSize = 10f, NearClipPlane = 0.1f, FarClipPlane = 5000f };
    }

    public struct CameraState
    {
        public LensSettings Lens;
    }

    public static class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour { }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;
    }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        readonly Dictionary<CinemachineVirtualCameraBase, object> extraStates = new Dictionary<CinemachineVirtualCameraBase, object>();

        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);

        public void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (enabled) PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
        }

        protected T GetExtraState<T>(CinemachineVirtualCameraBase vcam) where T : class, new()
        {
            if (!extraStates.TryGetValue(vcam, out var extra) || !(extra is T))
                extraStates[vcam] = extra = new T();
            return (T)extra;
        }
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public int ImpulseCount { get; private set; }
        public Vector3 LastVelocity { get; private set; }

        public void GenerateImpulse() => GenerateImpulse(Vector3.down);

        /// <summary>
        /// Only the count and the velocity are kept; unlike Cinemachine, no impulse signal goes
        /// out, so impulse listeners never shake a camera.
        /// </summary>
        public void GenerateImpulse(Vector3 velocity)
        {
            ImpulseCount++;
            LastVelocity = velocity;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public sealed class DocumentationSortingAttribute : Attribute
    {
        public enum Level { Undoc, API, UserRef }
        public Level Category { get; private set; }
        public DocumentationSortingAttribute(Level category) { Category = category; }
    }
}
