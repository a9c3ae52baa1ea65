// Stand-in for Unity's engine (UnityEngine.dll): the built-in components and assets as plain state
// (renderers, materials, textures, audio, animation, particles, colliders, rigidbody, camera).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum TextureFormat { DXT1 = 10 }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new shader with the given name; Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        internal int w = 64, h = 64;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }
        internal Texture2D(string name) { this.name = name; }
    }

    public class MovieTexture : Texture
    {
        const float Length = 1f; // a placeholder movie plays for a second of game time
        float end = -1;
        public AudioClip audioClip = new AudioClip();
        public bool isPlaying { get { return end >= 0 && Frame.gameTime < end; } }
        public bool isReadyToPlay { get { return true; } }
        public void Play() { if (!isPlaying) end = Frame.gameTime + Length; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Color color = Color.white;
        public Shader shader;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0; }
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
        internal Material Copy()
        {
            var m = new Material { name = name, color = color, shader = shader };
            foreach (var p in floats) m.floats[p.Key] = p.Value;
            foreach (var p in textures) m.textures[p.Key] = p.Value;
            return m;
        }
    }

    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] mats = { new Material() };
        [NonSerialized] bool ownMaterials;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        // Like Unity, a renderer's materials are its own copies once asked for.
        public Material[] materials
        {
            get
            {
                if (!ownMaterials) { mats = Array.ConvertAll(mats, m => m == null ? null : m.Copy()); ownMaterials = true; }
                return mats;
            }
            set { mats = value; ownMaterials = true; }
        }
        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        /// <summary>
        /// Bounds here are a box centred on the position and sized by the absolute lossy scale,
        /// whatever the mesh; Unity uses the mesh's world bounds.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal float startWidth = 1, endWidth = 1;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class TextMesh : Component { public string text = ""; }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Material material = new Material();
    }

    public class AudioClip : Object
    {
        public bool isReadyToPlay { get { return true; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, time;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once set, since nothing ends playback here; in Unity it turns false
        /// when a clip that does not loop reaches its end.
        /// </summary>
        public void Play() { isPlaying = true; time = 0; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1;
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here; Unity gives the clip's own length.
        /// </summary>
        public float length { get { return 1; } }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1, time;
        public WrapMode wrapMode;
        public AnimationClip clip;
        public float length { get { return clip.length; } }
        public float normalizedSpeed { get { return speed / length; } set { speed = value * length; } }
        public static implicit operator bool(AnimationState s) { return s != null; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        string current;
        bool playing;
        public WrapMode wrapMode;

        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in states) if (s.name == name) return s;
                // An unknown name adds a new state with a one-second clip; Unity's indexer returns
                // null for a name it does not have.
                var n = new AnimationState { name = name, clip = new AnimationClip { name = name } };
                states.Add(n);
                return n;
            }
        }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        public bool isPlaying { get { return playing; } }
        public bool IsPlaying(string name) { return playing && current == name; }
        public bool Play() { return Play(current ?? (states.Count > 0 ? states[0].name : "default")); }
        public bool Play(string animation)
        {
            current = animation;
            this[animation].time = 0;
            playing = true;
            return true;
        }
        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
        /// <summary>
        /// fadeLength is ignored and the clip starts at once without blending, unlike Unity, which
        /// fades between clips.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { if (!IsPlaying(animation)) Play(animation); }
        public void Stop() { playing = false; }

        // Clips that do not loop stop at their end.
        internal override void Tick()
        {
            if (!playing || !enabled) return;
            var s = this[current];
            s.time += Time.deltaTime * s.speed;
            var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
            if (s.time >= s.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
            {
                s.time = 0;
                playing = false;
            }
        }
    }

    public class ParticleEmitter : Component
    {
        bool isEnabled = true;
        public bool emit = true;
        public float minEmission, maxEmission;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public void ClearParticles() { }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1;
        public bool useGravity = true;
        /// <summary>
        /// This only moves the object by its velocity; gravity, mass and collisions are ignored,
        /// unlike Unity's physics.
        /// </summary>
        internal override void Tick() { if (velocity != Vector3.zero) transform.position = transform.position + velocity * Time.deltaTime; }
    }

    public class Collider : Component
    {
        bool isEnabled = true;
        public bool isTrigger;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Renderer.Abs(transform.lossyScale)); } }
        internal virtual Vector3 Center { get { return transform.position; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float t;
            if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, out t) || t > maxDistance) return false;
            hitInfo.point = ray.origin + ray.direction * t;
            return true;
        }
        internal virtual bool Hit(Ray ray, out float distance)
        {
            var b = WorldBounds;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float a = (lo[i] - o[i]) / d[i], c = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, c));
                far = Math.Min(far, Math.Max(a, c));
            }
            if (near > far || far < 0) return false;
            distance = Math.Max(near, 0);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center { get { return transform.TransformPoint(center); } }
        float WorldRadius { get { var s = Renderer.Abs(transform.lossyScale); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }
        internal override Bounds WorldBounds { get { float r = WorldRadius * 2; return new Bounds(Center, new Vector3(r, r, r)); } }
        internal override bool Hit(Ray ray, out float distance)
        {
            var m = ray.origin - Center;
            float b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - WorldRadius * WorldRadius, disc = b * b - c;
            distance = 0;
            if (disc < 0 || (c > 0 && b > 0)) return false;
            distance = Math.Max(0, -b - (float)Math.Sqrt(disc));
            return true;
        }
    }

    // An orthographic camera: by default it looks straight down from above (screen x, y from world x, z),
    // half the screen height covering Size world units. Turn its transform to look another way.
    public class Camera : Behaviour
    {
        internal const float Size = 10;
        static Camera fixedCamera;
        public static Camera main
        {
            get
            {
                if (!fixedCamera)
                {
                    // A camera is created on first use, so main never gives null; in Unity it is
                    // null when no camera is tagged MainCamera.
                    var g = new GameObject("Main Camera") { persistent = true };
                    g.transform.position = new Vector3(0, 100, 0);
                    g.transform.rotation = Quaternion.Euler(90, 0, 0);
                    fixedCamera = g.AddComponent<Camera>();
                }
                return fixedCamera;
            }
        }
        public static Camera mainCamera { get { return main; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        float Scale { get { return Screen.height / 2f / Size; } }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width / 2f + l.x * Scale, Screen.height / 2f + l.y * Scale, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var l = new Vector3((position.x - Screen.width / 2f) / Scale, (position.y - Screen.height / 2f) / Scale, position.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
        }
    }
}
