// Stand-in for the Unity engine: Behaviour, MonoBehaviour (coroutines) and the plain components and assets
// (renderers, colliders, rigidbody, particles, animation, camera, audio, sprite, text asset). No rendering,
// sound or physics simulation: they keep the values set on them.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Behaviour holds the enabled flag and the awake, enable-notified and start flags that
    /// EngineHost checks, and changing enabled makes EngineHost send OnEnable or OnDisable;
    /// MonoBehaviour hands coroutines to EngineHost to step.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_enabledNotified;
        internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                EngineHost.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && IsAlive && m_gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!IsAlive || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.m_done = true;
        }
    }

    public class YieldInstruction
    {
    }

    // The handle of a running coroutine; `yield return` of it waits until it ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal object m_wait;
        internal float m_resumeTime;
        internal int m_stepFrame;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    // Waits while keepWaiting is true, checked once a frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public float drag;
        public bool useGravity = true;

        /// <summary>
        /// An empty body: no physics runs, so the force is dropped, whereas Unity would apply it to
        /// the body.
        /// </summary>
        public void AddForce(Vector3 force)
        {
        }

        public void AddTorque(float x, float y, float z)
        {
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing, whereas Unity would start emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }

    // Legacy animation: Play completes at once (isPlaying stays false).
    public class Animation : Behaviour
    {
        public bool isPlaying
        {
            get { return false; }
        }

        public bool Play()
        {
            return true;
        }

        public void Stop()
        {
        }
    }

    public class Camera : Behaviour
    {
        // The first active and enabled camera.
        public static Camera main
        {
            get
            {
                // Tags are not checked here, whereas Unity's Camera.main considers only cameras
                // tagged MainCamera.
                foreach (GameObject go in EngineHost.s_objects.ToArray())
                {
                    if (!go.activeInHierarchy)
                        continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                        return c;
                }
                return null;
            }
        }

        // Screen pixels to world units: the screen centre is the origin, one pixel one unit.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);
        }
    }

    public class GUITexture : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying
        {
            // Always false, and Play does nothing, so no clip ever sounds, unlike Unity.
            get { return false; }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text)
        {
            m_text = text;
        }

        public string text
        {
            get { return m_text; }
        }
    }
}
