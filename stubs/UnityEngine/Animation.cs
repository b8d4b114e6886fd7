// Stand-in for the Unity engine's Animator: Play makes a state current; the clip named like the
// state (from the controller's animationClips) is reported and its AnimationEvents are sent by name
// to the GameObject's scripts as play time passes them. Nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public sealed class AnimationClip : Object
    {
        [NonSerialized] internal float lengthValue;
        /// <summary>In time order.</summary>
        [NonSerialized] internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length => lengthValue;
    }

    public class RuntimeAnimatorController : Object
    {
        [NonSerialized] internal AnimationClip[] clips = new AnimationClip[0];

        public AnimationClip[] animationClips => clips;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipValue;

        public AnimationClip clip => clipValue;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] private string _state;
        [NonSerialized] private float _stateTime;
        [NonSerialized] private int _eventsSent;

        private AnimationClip Current =>
            _state == null ? null : runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == _state);

        /// <summary>Switches to the state; the state already current restarts only once its clip has ended.</summary>
        public void Play(string stateName)
        {
            if (!gameObject.activeInHierarchy) return;
            var current = Current;
            if (stateName == _state && (current == null || _stateTime < current.length)) return;
            _state = stateName;
            _stateTime = 0;
            _eventsSent = 0;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = Current;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clipValue = clip } };
        }

        internal override void EngineDisable() => _state = null;

        internal override void Tick()
        {
            var clip = Current;
            if (clip == null || !enabled) return;
            _stateTime += Time.deltaTime;
            var events = clip.eventList;
            while (_eventsSent < events.Count && events[_eventsSent].time <= _stateTime + 1e-5f && clip == Current)
            {
                var name = events[_eventsSent++].functionName;
                bool received = false;
                foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                    received |= Engine.Call(mb, name);
                if (!received) Debug.LogError("AnimationEvent '" + name + "' on animation '" + clip.name + "' has no receiver!");
            }
        }
    }
}
