// Stand-in for the Unity engine (shared/STANDIN.md), not Unity's code: cameras, renderers, sound, animator,
// particle lifetimes, curves and meshes, as plain state. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class MeshRenderer : Behaviour { }

    public class TrailRenderer : Component { }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// In this stub, playing starts only when a clip is set and never ends by itself. In Unity,
        /// isPlaying turns false once a clip that does not loop finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }

    // Alive while it plays: a system that does not loop stops once its duration has passed.
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        float age;

        public bool isPlaying { get; private set; }
        /// <summary>
        /// This stub reports one particle while playing, unlike Unity, which counts the particles
        /// actually alive.
        /// </summary>
        public int particleCount => isPlaying ? 1 : 0;

        void Awake()
        {
            if (playOnAwake) Play();
        }

        public void Play()
        {
            isPlaying = true;
            age = 0f;
        }

        public void Stop() => isPlaying = false;

        public bool IsAlive() => isPlaying;

        internal override void Advance()
        {
            if (isPlaying && !loop && (age += Time.deltaTime) >= duration) isPlaying = false;
        }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Linear between its keys, flat beyond them.
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])points.Clone();
            set => points = (Vector3[])value.Clone();
        }

        public void SetVertices(List<Vector3> inVertices) => points = inVertices.ToArray();
    }
}
