// Stand-in for Unity's Mecanim animation (UnityEngine): Animator, AnimatorStateInfo, HumanBodyBones,
// AvatarIKGoal. Parameters, layer weights and a state machine per layer whose states the host gives
// with AddState; nothing is posed. Written from the game's callers; not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This enum ends at RightHand. Unity's enum keeps the same numbers up to this point and then
    /// continues with the eyes, jaw, fingers, UpperChest and LastBone.
    /// </summary>
    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot,
        Spine, Chest, Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm,
        LeftLowerArm, RightLowerArm, LeftHand, RightHand
    }

    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public struct AnimatorStateInfo
    {
        readonly string name, tag;
        readonly float time;
        internal AnimatorStateInfo(Animator.State s, float time) { name = s?.name; tag = s?.tag; length = s?.length ?? 0; this.time = time; }
        public float length { get; }
        public float normalizedTime => name == null ? 0 : time / (length > 0 ? length : 1);
        /// <summary>
        /// Only the bare state name matches here. Unity's IsName also accepts the full path, such
        /// as "Base Layer.Run".
        /// </summary>
        public bool IsName(string n) => name != null && name == n;
        public bool IsTag(string t) => name != null && tag == t;
    }

    public class Animator : Behaviour
    {
        internal sealed class State { public string name, tag, next; public float length; }
        sealed class Layer
        {
            public List<State> states = new List<State>();
            public State current, target;
            public float time, targetTime, fade, fadeTime;
            public Layer Copy() { var l = (Layer)MemberwiseClone(); l.states = new List<State>(states); return l; }
        }
        internal struct IKGoal { public Vector3 position; public Quaternion rotation; public float positionWeight, rotationWeight; }

        List<Layer> layers = new List<Layer>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, float> weights = new Dictionary<int, float>();
        internal IKGoal[] ik = new IKGoal[4];
        internal float lookAtWeight, lookAtBodyWeight, lookAtHeadWeight, lookAtEyesWeight, lookAtClampWeight;
        internal Vector3 lookAtPosition;

        public float speed { get; set; } = 1;

        /// <summary>Host side: adds a controller state (the first of a layer is its default; with a length it then goes to next).</summary>
        public void AddState(string name, int layer = 0, string tag = "", float length = 0, string next = null)
        {
            while (layers.Count <= layer) layers.Add(new Layer());
            var s = new State { name = name, tag = tag ?? "", length = length, next = next };
            Layer l = layers[layer];
            l.states.Add(s);
            if (l.current == null) l.current = s;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        /// <summary>
        /// Setting a name that was never set creates that parameter here. Unity only knows the
        /// parameters its controller defines and warns about any other name.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(name);
            floats[name] = dampTime <= 0 ? value : cur + (value - cur) * (deltaTime / (dampTime + deltaTime));
        }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;

        public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1 : weights.TryGetValue(layerIndex, out float w) ? w : 0;
        public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex != 0) weights[layerIndex] = weight; }

        static float Scale(State s) => s != null && s.length > 0 ? s.length : 1;

        State Find(string name, ref int layer)
        {
            for (int i = 0; i < layers.Count; i++)
            {
                if (layer >= 0 && layer != i) continue;
                State s = layers[i].states.Find(x => x.name == name);
                if (s != null) { layer = i; return s; }
            }
            return null;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State s = Find(stateName, ref layer);
            // An unknown state name is ignored silently here, while Unity logs a warning that the
            // state could not be found.
            if (s == null) return;
            Layer l = layers[layer];
            bool keep = float.IsNegativeInfinity(normalizedTime) && l.current == s;
            if (!keep) l.time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * Scale(s);
            l.current = s;
            l.target = null;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Fade(stateName, normalizedTransitionDuration, true, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1)
            => Fade(stateName, fixedTransitionDuration, false, layer, 0);

        void Fade(string name, float duration, bool normalized, int layer, float normalizedOffset)
        {
            State s = Find(name, ref layer);
            if (s == null) return;
            Layer l = layers[layer];
            l.target = s;
            l.targetTime = float.IsNegativeInfinity(normalizedOffset) ? 0 : normalizedOffset * Scale(s);
            l.fade = 0;
            l.fadeTime = normalized ? duration * Scale(l.current) : duration;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => layerIndex >= 0 && layerIndex < layers.Count ? new AnimatorStateInfo(layers[layerIndex].current, layers[layerIndex].time) : default;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
            => layerIndex >= 0 && layerIndex < layers.Count ? new AnimatorStateInfo(layers[layerIndex].target, layers[layerIndex].targetTime) : default;
        public bool IsInTransition(int layerIndex) => layerIndex >= 0 && layerIndex < layers.Count && layers[layerIndex].target != null;

        /// <summary>
        /// Parameters never change states in this stub. A state moves on only through its next
        /// state once its length has played, or through Play or a cross-fade. Unity's controller
        /// also follows transitions whose conditions read the parameters.
        /// </summary>
        internal override void EngineUpdate(float dt)
        {
            dt *= speed;
            foreach (Layer l in layers)
            {
                if (l.current == null) continue;
                l.time += dt;
                if (l.target != null)
                {
                    l.targetTime += dt;
                    l.fade += dt;
                    if (l.fade < l.fadeTime - 1e-6f) continue;
                    l.current = l.target; l.time = l.targetTime; l.target = null;
                }
                while (l.current.length > 0 && l.current.next != null && l.time >= l.current.length)
                {
                    string next = l.current.next;
                    State n = l.states.Find(x => x.name == next);
                    if (n == null) break;
                    l.time -= l.current.length;
                    l.current = n;
                }
            }
        }

        /// <summary>
        /// The search is depth-first and takes the first descendant whose name ends with the bone's
        /// enum name; for example, a child named Rig_Hips matches Hips. Unity reads the humanoid
        /// avatar's bone mapping instead.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => FindBone(transform, humanBoneId.ToString());
        static Transform FindBone(Transform t, string bone)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c.name.EndsWith(bone, StringComparison.Ordinal)) return c;
                Transform f = FindBone(c, bone);
                if (f != null) return f;
            }
            return null;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ik[(int)goal].position = goalPosition;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ik[(int)goal].positionWeight = value;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ik[(int)goal].rotation = goalRotation;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ik[(int)goal].rotationWeight = value;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight, float bodyWeight = 0, float headWeight = 1, float eyesWeight = 0, float clampWeight = 0.5f)
        {
            lookAtWeight = weight; lookAtBodyWeight = bodyWeight; lookAtHeadWeight = headWeight;
            lookAtEyesWeight = eyesWeight; lookAtClampWeight = clampWeight;
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            layers = layers.ConvertAll(l => l.Copy());
            floats = new Dictionary<string, float>(floats);
            bools = new Dictionary<string, bool>(bools);
            weights = new Dictionary<int, float>(weights);
            ik = (IKGoal[])ik.Clone();
        }
    }
}
