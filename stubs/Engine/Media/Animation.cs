// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and ParticleSystem (no art: clips are blank and zero-length).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
        public static AnimationClip Blank(string name) => new AnimationClip { name = name ?? "" };
        /// <summary>
        /// Always zero in this stub, unlike Unity, where it is the clip's length in seconds.
        /// </summary>
        public float length => 0f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is true only for a clip with no
        /// animation curves.
        /// </summary>
        public bool empty => true;
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> mList = new List<AnimationState>();
        int mOwner;
        AnimationClip mClip;
        string mPlaying;
        int mPlayFrame = -1;

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationClip clip
        {
            get { if (mClip == null) mClip = State("Default").clip; return mClip; }
            set { mClip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); }
        }

        List<AnimationState> mStates
        {
            get
            {
                if (mOwner == m_InstanceID) return mList;
                mOwner = m_InstanceID;
                var copy = new List<AnimationState>();
                foreach (var s in mList) copy.Add(new AnimationState { name = s.name, clip = s.clip, speed = s.speed, weight = s.weight, layer = s.layer, wrapMode = s.wrapMode });
                return mList = copy;
            }
        }

        AnimationState Find(string name)
        {
            foreach (var s in mStates) if (s.name == name) return s;
            return null;
        }

        AnimationState State(string name)
        {
            name = name ?? "";
            AnimationState s = Find(name);
            // An unknown name adds a blank state here, so the indexer and GetClip never give null,
            // unlike Unity, which returns null for a name it does not hold.
            if (s == null) mStates.Add(s = new AnimationState { name = name, clip = AnimationClip.Blank(name) });
            return s;
        }

        public AnimationState this[string name] => State(name);
        public AnimationClip GetClip(string name) => State(name).clip;
        public int GetClipCount() => mStates.Count;
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = Find(newName);
            if (s == null) mStates.Add(new AnimationState { name = newName, clip = clip });
            else s.clip = clip;
        }
        public void RemoveClip(string clipName) { mStates.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { mStates.RemoveAll(s => s.clip == clip); }

        /// <summary>
        /// Stays true only through the frame in which Play ran, unlike Unity, where it stays true
        /// until the clip ends or is stopped.
        /// </summary>
        public bool isPlaying => mPlaying != null && Time.frameCount <= mPlayFrame;
        public bool IsPlaying(string name) => isPlaying && mPlaying == name;

        public bool Play() => Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            foreach (var o in mStates) o.enabled = false;
            s.enabled = true;
            s.time = 0;
            mPlaying = s.name;
            mPlayFrame = Time.frameCount;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public AnimationState PlayQueued(string animation) { Play(animation); return State(animation); }
        public void Stop() { mPlaying = null; foreach (var s in mStates) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { AnimationState s = State(name); s.enabled = false; s.time = 0; if (mPlaying == name) mPlaying = null; }
        public void Rewind() { foreach (var s in mStates) s.time = 0; }
        public void Rewind(string name) { State(name).time = 0; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which applies the current animation state to
        /// the object.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() => new List<AnimationState>(mStates).GetEnumerator();
    }

    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public Color color { get { return colorMax; } set { colorMax = value; } }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem mSystem;
            internal MainModule(ParticleSystem system) { mSystem = system; }
            public float duration { get { return mSystem.mDuration; } set { mSystem.mDuration = value; } }
            public bool loop { get { return mSystem.mLoop; } set { mSystem.mLoop = value; } }
            public bool playOnAwake { get { return mSystem.playOnAwake; } set { mSystem.playOnAwake = value; } }
            public MinMaxGradient startColor { get { return mSystem.mStartColor; } set { mSystem.mStartColor = value; } }
            public float simulationSpeed { get; set; }
        }

        internal float mDuration = 5f;
        internal bool mLoop = true;
        internal MinMaxGradient mStartColor = new MinMaxGradient(Color.white);
        bool mPlaying, mPaused;
        float mStartTime;

        public MainModule main => new MainModule(this);
        public bool playOnAwake { get; set; } = true;
        public float duration => mDuration;
        public bool loop { get { return mLoop; } set { mLoop = value; } }
        public Color startColor { get { return mStartColor.color; } set { mStartColor = new MinMaxGradient(value); } }
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        /// <summary>
        /// Always zero in this stub, and Emit and Simulate below do nothing, unlike Unity, which
        /// spawns and simulates particles.
        /// </summary>
        public int particleCount => 0;
        public float time => mPlaying ? Time.time - mStartTime : 0f;

        public bool isPlaying => mPlaying && !mPaused && (mLoop || Time.time - mStartTime < mDuration);
        public bool isPaused => mPaused;
        public bool isStopped => !isPlaying && !mPaused;
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!mPlaying || !isPlaying) mStartTime = Time.time;
            mPlaying = true; mPaused = false;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { mPlaying = false; mPaused = false; if (withChildren) foreach (var c in Children()) c.Stop(false); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (mPlaying) mPaused = true; if (withChildren) foreach (var c in Children()) c.Pause(false); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }

        IEnumerable<ParticleSystem> Children()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }
}
