// Stand-in for UnityEngine's rendering, animation, particle and joint types: plain data that the game writes and reads.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Any enabled camera qualifies here, while Unity's Camera.main returns only an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
    }

    public class Mesh : Object { }
    public class Sprite : Object { }
    public class GraphicsBuffer { }

    public class Material : Object { }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Vector4> v = new Dictionary<string, Vector4>();
        public void SetFloat(string name, float value) => v[name] = new Vector4(value, 0, 0, 0);
        public void SetVector(string name, Vector4 value) => v[name] = value;
        public Vector4 GetVector(string name) => v.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[1];
        Dictionary<int, MaterialPropertyBlock> blocks;

        /// <summary>
        /// Reading material gives the shared Material itself, while Unity's renderer.material makes
        /// and returns a per-renderer instance of it.
        /// </summary>
        public Material material { get => mats[0]; set => mats[0] = value; }
        // a copy, as Unity's
        public Material[] materials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            properties.v.Clear();
            if (blocks != null && blocks.TryGetValue(materialIndex, out var b))
                foreach (var kv in b.v) properties.v[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) =>
            (blocks ??= new Dictionary<int, MaterialPropertyBlock>())[materialIndex] = new MaterialPropertyBlock { v = new Dictionary<string, Vector4>(properties.v) };
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters;
        public void SetFloat(string name, float value) => (parameters ??= new Dictionary<string, object>())[name] = value;
        public void SetBool(string name, bool value) => (parameters ??= new Dictionary<string, object>())[name] = value;
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient startColor = Color.white;
        MinMaxCurve startLifetime = 5, startSize = 1, rateOverTime = 10;
        bool playing;

        public MainModule main => new MainModule { s = this };
        public EmissionModule emission => new EmissionModule { s = this };
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        /// <summary>
        /// An empty body, since this stub keeps no particles, where Unity's Clear removes every
        /// live particle of the system.
        /// </summary>
        public void Clear() { }

        public struct MainModule
        {
            internal ParticleSystem s;
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public float startLifetimeMultiplier { get => s.startLifetime.constant; set => s.startLifetime = value; }
            public float startSizeMultiplier { get => s.startSize.constant; set => s.startSize = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem s;
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
    }

    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
    }

    public class HingeJoint : Component
    {
        public Vector3 axis = Vector3.right;
        public float connectedMassScale = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
