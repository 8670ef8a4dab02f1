// Engine stand-in: built-in components with plain values (Camera, colliders, renderers, audio,
// particles); no drawing, physics or sound.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // Orthographic mapping: the screen's height spans 2 * orthographicSize world units around
        // the camera's position.
        float UnitsPerPixel { get { return 2f * orthographicSize / Math.Max(1, Screen.height); } }

        /// <summary>
        /// Maps orthographically around the camera's position whatever orthographic, rotation or
        /// rect hold, whereas Unity uses the camera's full projection.
        /// </summary>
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

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(o, transform.forward);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;

        public Material material
        {
            get
            {
                // First access makes a blank material, whereas Unity's material property returns a
                // copy of the shared material.
                if (m_material == null) m_material = new Material((Shader)null);
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
    }

    // Silent: keeps its clip and settings and whether it plays; a one-shot leaves it as it is.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void PlayDelayed(float delay) { isPlaying = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public float time;

        public void Play() { Play(true); }
        /// <summary>
        /// Does nothing, so time moves only through Simulate or Stop, unlike Unity, where playing
        /// advances it.
        /// </summary>
        public void Play(bool withChildren) { }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { time = 0f; }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            if (!loop && time > duration) time = duration;
        }
    }
}
