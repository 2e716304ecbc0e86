// Stand-in for the Unity engine: meshes, textures, materials, renderers, particles, the camera, UI and audio.
// Nothing is drawn or heard: each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int subMeshCount = 1;
        readonly Dictionary<int, int[]> triangles = new Dictionary<int, int[]>();
        Vector3[] normals = new Vector3[0];

        public void SetTriangles(int[] indices, int submesh) => triangles[submesh] = indices;

        /// <summary>
        /// Unity's Mesh.Clear also drops normals, but here the normals are kept; only vertices, uv
        /// and triangles are emptied.
        /// </summary>
        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles.Clear();
        }

        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            foreach (int[] t in triangles.Values)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 n = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
                    for (int k = 0; k < 3; k++)
                        normals[t[i + k]] += n;
                }
            normals = normals.Select(n => n.normalized).ToArray();
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
        /// <summary>
        /// GetPixels32 below ignores its miplevel and always hands back a copy of the full-size
        /// pixels, where Unity gives the smaller mip level asked for.
        /// </summary>
        internal Color32[] pixels;

        // Rows from the bottom up, as the engine gives them.
        public Color32[] GetPixels32(int miplevel) => (Color32[])pixels.Clone();
    }

    public class Material : Object
    {
        public Texture2D mainTexture;
        public Color color = Color.white;

        public Material() { }

        public Material(Shader shader) { }

        public Material(Material source)
        {
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity's Shader.Find returns null for a shader it
        /// doesn't know.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;

        // The renderer's own copy of its material, made on first use.
        public Material material => instance ??= sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5, emissionRate = 10;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Scene().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);

        // A 1920 x 1080 screen with a vertical field of view of 60 degrees; z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 540 / MathF.Tan(MathF.PI / 6);
            return new Vector3(960 + v.x / v.z * f, 540 + v.y / v.z * f, v.z);
        }
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition, sizeDelta;
    }

    public static class RectTransformUtility
    {
        // The rectangle covers the screen from its lower left corner, with its pivot in the middle.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - 0.5f * rect.sizeDelta;
            return true;
        }
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public void SetAlpha(float value) => alpha = value;
        public float GetAlpha() => alpha;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Plays in real time, also while the game is paused.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        bool playing;
        float startsAt;

        public bool isPlaying => playing && clip != null && (loop || Engine.realTime < startsAt + clip.length);
        public void Play() => Play(0);

        public void Play(ulong delay)
        {
            playing = true;
            startsAt = Engine.realTime + delay / 44100f;
        }

        public void Stop() => playing = false;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class Image : Behaviour
    {
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object { }

    public class AudioMixer : Object
    {
        public float[] weights;
        /// <summary>
        /// The weights are taken at once and the snapshots and timeToReach are ignored, whereas
        /// Unity blends to them over timeToReach seconds.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) => this.weights = (float[])weights.Clone();
    }
}
