// Stand-ins for Unity's rendering, animation and sound components: they hold state only
// (nothing is drawn or heard). Camera.main is the active camera tagged MainCamera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Material : Object { }
    public class RuntimeAnimatorController : Object { }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub does not check whether the Camera component is enabled, so it can return a
        /// disabled camera; Unity's Camera.main only considers enabled cameras.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public struct MinMaxCurve
    {
        public float constant;
        public MinMaxCurve(float value) { constant = value; }
        public static implicit operator MinMaxCurve(float value) => new MinMaxCurve(value);
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public float shapeRadius = 1f;
        public MinMaxCurve speedModifierValue = 1f;
        public MinMaxCurve rateOverTimeValue = 10f;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public EmissionModule emission => new EmissionModule(this);

        // The modules write through to their system, as Unity's do.
        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem s) { system = s; }
            public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
        }
        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal VelocityOverLifetimeModule(ParticleSystem s) { system = s; }
            public MinMaxCurve speedModifier { get => system.speedModifierValue; set => system.speedModifierValue = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public MinMaxCurve rateOverTime { get => system.rateOverTimeValue; set => system.rateOverTimeValue = value; }
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        /// <summary>The state last played, its layer and normalized start time.</summary>
        public string state = "";
        public float normalizedTime;
        public bool playing = true;
        public readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, ch) => unchecked(h * 31 + ch));
            names[hash] = name;
            return hash;
        }

        public void Play(string stateName, int layer = -1, float time = 0f) { state = stateName; normalizedTime = time; playing = true; }
        public void Play(int stateHash, int layer = -1, float time = 0f) => Play(names.TryGetValue(stateHash, out string n) ? n : stateHash.ToString(), layer, time);
        /// <summary>
        /// Here this just clears the playing flag, whereas Unity's StopPlayback only leaves the
        /// recorder's playback mode.
        /// </summary>
        public void StopPlayback() => playing = false;
        public void SetTrigger(int id) => parameters[id] = true;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        [NonSerialized] float endsAt = -1f;
        [NonSerialized] public int playCount;

        public bool isPlaying => endsAt > Time.unscaledTime || loop && endsAt >= 0;
        public void Play()
        {
            playCount++;
            endsAt = Time.unscaledTime + (clip == null ? 0 : clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        }
        /// <summary>
        /// This only counts the play and leaves isPlaying unchanged, whereas in Unity a one-shot
        /// sound makes isPlaying true while it sounds.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => playCount++;
        public void Stop() => endsAt = -1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is always returned; Unity returns false for a parameter that
        /// the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
