// Stand-in for the Unity engine: animation, audio, lights, materials, textures, sprites, meshes and renderers hold state and draw nothing (headless).
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Its state is the last trigger set or state played; it starts in defaultState, which a scene may set.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        public string defaultState = "Close";
        public float speed = 1;
        string current;

        public string state { get { return current ?? defaultState; } }

        /// <summary>
        /// SetTrigger switches the reported state to the trigger's name at once. In Unity a trigger
        /// is only a parameter that the controller's transitions consume.
        /// </summary>
        public void SetTrigger(string name) { current = name; }
        public void Play(string stateName) { current = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name)
        {
            this.name = name;
        }

        public bool IsName(string name) { return this.name == name; }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// isPlaying is true from Play until Stop; PlayOneShot leaves it.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public bool mute;
        public float volume = 1;
        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        /// <summary>
        /// Does nothing, while Unity creates a temporary object with an AudioSource to play the
        /// clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class Skybox : Behaviour
    {
        public Material material;
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            shader = source.shader;
        }
    }

    public enum FilterMode
    {
        Point
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    /// <summary>
    /// Textures keep the image bytes they are given, undecoded.
    /// </summary>
    public class Texture : Object
    {
        internal byte[] data = new byte[0];
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Keeps the bytes undecoded, keeps the constructed size and returns true for any input.
        /// Unity decodes PNG or JPG data, resizes the texture and returns false on bytes it cannot
        /// read.
        /// </summary>
        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            return true;
        }

        public byte[] EncodeToJPG() { return data; }

        /// <summary>
        /// Takes the bytes of RenderTexture.active.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            data = RenderTexture.active == null ? new byte[0] : RenderTexture.active.data;
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }

        public static void ReleaseTemporary(RenderTexture temp) { }

        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies the stored bytes, while Unity draws the source into dest through a shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { dest.data = source.data; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class Mesh : Object
    {
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        Material instance;

        /// <summary>
        /// A copy of the shared material made on first use, this renderer's own from then on.
        /// </summary>
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = instance = value; }
        }

        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public void BakeMesh(Mesh mesh) { }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
