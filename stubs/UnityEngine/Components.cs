// Engine stand-in: built-in components with plain values (Camera, colliders, renderers, audio,
// particles, animation); no drawing, physics or sound.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public float fieldOfView = 60f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public static Camera current { get { return main; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Object o in Engine.FindObjects(typeof(Camera), false)) list.Add((Camera)o);
                return list.ToArray();
            }
        }

        // Orthographic mapping: the screen's height spans 2 * orthographicSize world units around
        // the camera's position.
        float UnitsPerPixel { get { return 2f * orthographicSize / Math.Max(1, Screen.height); } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float u = UnitsPerPixel;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * u, c.y + (p.y - Screen.height * 0.5f) * u, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float u = UnitsPerPixel;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / u + Screen.width * 0.5f, (p.y - c.y) / u + Screen.height * 0.5f, p.z - c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(o, transform.forward);
        }

        public Ray ViewportPointToRay(Vector3 p) { return ScreenPointToRay(ViewportToScreenPoint(p)); }

        public void Render() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody { get { return null; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows;
        public bool receiveShadows;
        Material m_material;
        Material[] m_materials;

        public Material material
        {
            get
            {
                if (m_material == null) m_material = new Material((Shader)null);
                return m_material;
            }
            set { m_material = value; }
        }

        public Material sharedMaterial
        {
            get { return m_material; }
            set { m_material = value; }
        }

        public Material[] materials
        {
            get { return m_materials ?? (m_materials = new Material[] { material }); }
            set { m_materials = value; if (value != null && value.Length > 0) m_material = value[0]; }
        }

        public Material[] sharedMaterials
        {
            get { return materials; }
            set { materials = value; }
        }

        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public AudioClip clip;
        public float time;
        bool m_playing;

        public bool isPlaying { get { return m_playing; } }

        public void Play() { m_playing = clip != null; time = 0f; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float playbackSpeed = 1f;
        public float startDelay;
        public bool enableEmission = true;
        public float time;
        bool m_playing;
        bool m_paused;

        public bool isPlaying { get { return m_playing && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public bool isStopped { get { return !m_playing; } }
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_playing = true; m_paused = false; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_playing = false; m_paused = false; time = 0f; }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { m_paused = true; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public bool IsAlive() { return m_playing; }
        public bool IsAlive(bool withChildren) { return m_playing; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            if (!loop && time > duration) time = duration;
            m_paused = true;
            m_playing = true;
        }

        public void Emit(int count) { }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float length = 1f;
        public float normalizedTime;
        public float weight = 1f;
        public bool enabled;
        public WrapMode wrapMode;
    }

    // Plays nothing: a clip is "playing" until its length has passed on Time.time.
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        string m_playing;
        float m_endTime;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool isPlaying { get { return m_playing != null && Time.time < m_endTime; } }

        public bool IsPlaying(string name) { return m_playing == name && isPlaying; }

        public bool Play() { return Play(clip != null ? clip.name : string.Empty); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            m_playing = animation;
            m_endTime = Time.time + s.length / Math.Max(0.0001f, Math.Abs(s.speed));
            s.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { m_playing = null; }
        public void Stop(string name) { if (m_playing == name) m_playing = null; }
        public void Sample() { }
        public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; this[newName].length = clip == null ? 1f : clip.length; }
        public AnimationClip GetClip(string name) { return this[name].clip; }
        public int GetClipCount() { return m_states.Count; }
        public IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
    }
}
