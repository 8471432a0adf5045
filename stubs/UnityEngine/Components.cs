// Stand-in for the Unity engine (UnityEngine): the built-in components that the scripts use.
// They keep their state; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The first enabled camera of the open scene.
        /// </summary>
        public static Camera main
        {
            get
            {
                return Engine.Objects.SelectMany(go => go.GetComponents(typeof(Camera))).Cast<Camera>()
                    .FirstOrDefault(camera => camera.isActiveAndEnabled);
            }
        }
    }

    /// <summary>
    /// Placeholder art: a sprite holds only its name.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class Renderer : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }
    }

    /// <summary>
    /// Every clip lasts one second: the current state's normalizedTime grows by one a second from
    /// the moment it was entered (Play, or a SetBool that changed a parameter).
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private float _stateEntered;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _stateEntered = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public void SetBool(string name, bool value)
        {
            bool old;
            _bools.TryGetValue(name, out old);

            if (old != value)
            {
                _bools[name] = value;
                _stateEntered = Time.time;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(Time.time - _stateEntered);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays silently: a clip counts as playing from Play until Stop or its end (never ends when
    /// looping).
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        private float _playStarted = -1f;

        public bool isPlaying
        {
            get { return _playStarted >= 0f && clip != null && (loop || Time.time - _playStarted < clip.length); }
        }

        public void Play()
        {
            _playStarted = Time.time;
        }

        public void Stop()
        {
            _playStarted = -1f;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }
        }
    }
}
