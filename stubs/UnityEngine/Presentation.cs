// Stand-in for what the Unity engine draws, plays and shows, kept as plain state the game's code
// reads back: renderers, materials, particles, audio, animator parameters, cameras, UI text and
// images, the event system and tiles. Nothing is rendered or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public sealed class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;
        public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out var v) ? v : 0f;
    }

    public class Renderer : Behaviour { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public bool flipX;
        public Sprite sprite;
        Material _material;
        public Material material => _material ? _material : (_material = new Material());
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] MinMaxCurve _startLifetime = new MinMaxCurve(5), _startSpeed = new MinMaxCurve(5), _rateOverTime = new MinMaxCurve(10);
        [SerializeField] int _maxParticles = 1000;
        [SerializeField] Vector3 _shapeScale = Vector3.one;
        [SerializeField] float _arc = 360;

        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant => constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve startLifetime { get => _system._startLifetime; set => _system._startLifetime = value; }
            public MinMaxCurve startSpeed { get => _system._startSpeed; set => _system._startSpeed = value; }
            public int maxParticles { get => _system._maxParticles; set => _system._maxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve rateOverTime { get => _system._rateOverTime; set => _system._rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem _system;
            internal ShapeModule(ParticleSystem system) { _system = system; }
            public Vector3 scale { get => _system._shapeScale; set => _system._shapeScale = value; }
            public float arc { get => _system._arc; set => _system._arc = value; }
        }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        /// <summary>
        /// Unlike Unity, where playback stops by itself when the clip ends, this stays true until
        /// Stop is called.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        /// <summary>
        /// Unlike Unity's fixed hash, .NET's string hash codes can differ between runs of a
        /// process, so ids built here should only be compared within one run.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetBool(int id, bool value) => _values[id] = value;
        public void SetFloat(int id, float value) => _values[id] = value;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main => Host.Live(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        /// <summary>
        /// Unlike Unity's full projection, this treats the camera as orthographic, ignores its
        /// rotation and adds the screen z straight to the camera's z. For example, with a size of
        /// 5, a screen of 800 by 600 and the camera at the origin, the centre pixel (400, 300) maps
        /// to (0, 0) and (800, 300) maps to x ≈ 6.67.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(p.x + (screen.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                p.y + (screen.y / Screen.height * 2 - 1) * orthographicSize, p.z + screen.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public bool sendNavigationEvents = true;
        void OnEnable() => current = this;
    }
}

namespace UnityEngine.Tilemaps
{
    public struct TileData
    {
        public Sprite sprite;
    }

    public class ITilemap { }

    public class Tile : Object
    {
        public Sprite sprite;

        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) => tileData.sprite = sprite;
    }
}

// Namespaces the game's scripts import without using a type from them.
namespace UnityEngine.Serialization { internal static class Imported { } }
namespace UnityEngine.Assertions { internal static class Imported { } }
namespace UnityEngine.Audio { internal static class Imported { } }
