// Stand-in for UnityEngine's Animator, RuntimeAnimatorController, AnimationClip and AnimatorClipInfo: plain state, the Animator records its parameters, triggers and the state last played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop;
    }

    // Unity's controller is an editor asset; here it is made with new and given its clips.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipValue;
        internal float weightValue;
        public AnimationClip clip => clipValue;
        public float weight => weightValue;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        AnimationClip state;
        float stateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name) => name == null ? 0 : (int)Crc32.Of(Encoding.UTF8.GetBytes(name), 0, Encoding.UTF8.GetByteCount(name));

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// A trigger stays true until ResetTrigger. Nothing here consumes it, whereas Unity clears
        /// a trigger when a transition uses it.
        /// </summary>
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => parameters[id] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => parameters[id] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored, so the value is set at once; Unity instead moves it
        /// toward the target over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // A name with no matching clip becomes a new empty clip of that name and is played,
            // where Unity warns that the state cannot be found. The layer is ignored.
            state = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == stateName) ?? new AnimationClip { name = stateName };
            stateStart = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime * state.length);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && StringToHash(c.name) == stateNameHash)?.name ?? "#" + stateNameHash, layer, normalizedTime);

        // Back to the default state with the parameters at their defaults.
        public void Rebind() { parameters.Clear(); state = null; stateStart = Time.time; }

        // The current state is the one last played, else the controller's first clip.
        AnimationClip Clip() => state ?? runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = Clip();
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clipValue = clip, weightValue = 1f } };
        }
    }
}
