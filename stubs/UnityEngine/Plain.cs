// Stand-in for Unity's rendering, audio, animation and particle classes: plain objects that record
// what they are told and draw or play nothing. An Animator state's length is a fixed plain value.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { public int height = 1; }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Mesh : Object { }
    public class Shader : Object { }
    public class AudioClip : Object { public float length = 1f; }
    public class AnimationClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class Avatar : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimationClip this[string name]
        {
            get { AnimationClip c; return clips.TryGetValue(name, out c) ? c : null; }
            set { clips[name] = value; }
        }
    }

    public class TextAsset : Object
    {
        string content = "";
        public TextAsset() { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        public Material() { }
        public Material(Material source)
        {
            name = source.name; color = source.color; mainTexture = source.mainTexture; shader = source.shader;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared = new Material(), own;
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { if (own == null && shared != null) own = new Material(shared); return own; }
            set { shared = own = value; }
        }
        public Material sharedMaterial { get { return shared; } set { shared = value; own = null; } }
        internal override void ResetCopy() { if (own != null) shared = own; own = null; }
        public Material[] materials = new Material[0];
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; public SkinQuality quality; public Transform[] bones = new Transform[0]; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, depth;
        public static Camera main { get { GameObject tagged = GameObject.FindWithTag("MainCamera"); return tagged != null ? tagged.GetComponent<Camera>() : Object.FindObjectOfType<Camera>(); } }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            float s = l.z > 0.01f ? Screen.height / (2f * l.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2)) : 1f;
            return new Vector3(Screen.width / 2f + l.x * s, Screen.height / 2f + l.y * s, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float s = p.z > 0.01f ? (2f * p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2)) / Screen.height : 1f;
            return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) * s, (p.y - Screen.height / 2f) * s, p.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - transform.position);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time, spatialBlend, minDistance = 1f, maxDistance = 500f, spread, panStereo;
        public AudioRolloffMode rolloffMode;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(ulong delay) { isPlaying = true; }
        public void PlayOneShot(AudioClip c) { }
        public void Stop() { isPlaying = false; }
    }

    public enum AudioRolloffMode { Linear }
    public enum AnimatorCullingMode { AlwaysAnimate }
    public enum SkinQuality { Bone4 = 4 }

    public struct AnimatorStateInfo
    {
        public float length { get { return 1f; } }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public AnimatorCullingMode cullingMode;
        public void ForceStateNormalizedTime(float t) { }
        /// <summary>The triggers set by name, in order: what the animations were told to play.</summary>
        public List<string> triggers = new List<string>();
        // A copy made by Instantiate starts with no triggers of its own.
        internal override void ResetCopy() { triggers = new List<string>(); }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool v) { }
        public void SetInteger(string name, int v) { }
        public void Play(string name) { }
        public void Play(string name, int layer) { }
        public void Play(string name, int layer, float normalizedTime) { }
        public void Play(int hash) { }
        public void Play(int hash, int layer) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo(); }
        public void Update(float dt) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float duration = 1f;
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
    }

    public class ParticleEmitter : Component { public bool emit; public void ClearParticles() { } }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string method, params object[] args) { return default(T); }
        public T GetStatic<T>(string field) { return default(T); }
        public T Get<T>(string field) { return default(T); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
