// Stand-in for the Unity engine: physics, navigation, audio, camera, light, rendering, textures,
// animation, volumes and IMGUI, each doing only what the game's scripts rest on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private const float Gravity = 9.81f, Friction = 0.6f;
        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        public bool useGravity = true;

        public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;

        /// <summary>One physics step: gravity, drag, the move, then the ground plane at y = 0.</summary>
        internal override void EngineUpdate(float dt)
        {
            if (useGravity) velocity.y -= Gravity * dt;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            var p = transform.position + velocity * dt;
            if (useGravity && p.y <= 0)
            {
                p.y = 0;
                velocity.y = 0;
                var flat = new Vector3(velocity.x, 0, velocity.z);
                var speed = flat.magnitude;
                velocity = flat.normalized * Mathf.Max(0, speed - Friction * Gravity * dt);
            }
            transform.position = p;
        }
    }

    /// <summary>A sphere that reports OnTriggerEnter when it begins to overlap another.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; time = 0; }
        public void Stop() { isPlaying = false; time = 0; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1) => Engine.Sounds.Add($"{c.name} (pitch {pitch:0.00}, volume {volume * volumeScale:0.00})");

        internal override void EngineUpdate(float dt)
        {
            if (isPlaying) time += dt * pitch;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor = Color.black;
        public static Camera main =>
            Engine.Objects.Where(go => go.activeInHierarchy && go.CompareTag("MainCamera")).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public MaterialPropertyBlock propertyBlock;
        public void SetPropertyBlock(MaterialPropertyBlock block) => propertyBlock = block;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class MaterialPropertyBlock
    {
        public readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        public void SetTexture(int id, Texture texture) => Textures[id] = texture;
    }

    public class Material : Object
    {
        public readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        public void SetColor(int id, Color color) => Colors[id] = color;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Shader
    {
        private static readonly List<string> Names = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!Names.Contains(name)) Names.Add(name);
            return Names.IndexOf(name);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (var j = 0; j < blockHeight; j++)
                Array.Copy(_pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors) => _pixels = (Color[])colors.Clone();
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name) => Shader.PropertyToID(name);
        public void SetFloat(int id, float value) { }
        public void SetTrigger(int id) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        /// <summary>True on the frame the host presses the button with this label.</summary>
        public static bool Button(string text, params GUILayoutOption[] options) => Input.GuiPressed.Contains(text);
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its object straight to the destination at speed while enabled.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity { get; private set; }
        private Vector3? _destination;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        internal override void EngineUpdate(float dt)
        {
            velocity = Vector3.zero;
            if (!enabled || _destination == null) return;
            var to = _destination.Value - transform.position;
            to.y = 0;
            if (to.magnitude < 0.01f) return;
            var step = Mathf.Min(speed * dt, to.magnitude);
            velocity = to.normalized * speed;
            transform.position += to.normalized * step;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction action) => _listeners.Add(action);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList()) listener();
        }
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public float weight = 1;
        public VolumeProfile profile;
    }

    public class ClampedFloatParameter
    {
        public float value;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public readonly ClampedFloatParameter hueShift = new ClampedFloatParameter();
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Placeholder: the game only imports this namespace.</summary>
    public sealed class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.UIElements
{
    /// <summary>Placeholder: the game only imports this namespace.</summary>
    public class VisualElement { }
}
