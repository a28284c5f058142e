// Stand-in for Unity's Texture, Texture2D, Sprite, Material, Renderer, LineRenderer, Camera and Screen (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// These are fixed defaults that scripts can overwrite, unlike Unity, where they are
        /// read-only and follow the game window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels live in a SkiaSharp bitmap: LoadImage decodes PNG/JPEG, EncodeToPNG/JPG encode for real.
    public sealed class Texture2D : Texture
    {
        SKBitmap bitmap;

        public Texture2D(int width, int height)
        {
            bitmap = new SKBitmap(Math.Max(1, width), Math.Max(1, height), SKColorType.Rgba8888, SKAlphaType.Unpremul);
            bitmap.Erase(SKColors.Transparent);
        }

        /// <summary>
        /// Setting width or height is ignored here, and the size only changes when LoadImage
        /// replaces the bitmap.
        /// </summary>
        public override int width { get => bitmap.Width; set { } }
        public override int height { get => bitmap.Height; set { } }

        public bool LoadImage(byte[] data)
        {
            SKBitmap decoded = data == null ? null : SKBitmap.Decode(data);
            if (decoded == null)
                return false;
            bitmap = decoded;
            return true;
        }

        public byte[] EncodeToPNG() => Encode(SKEncodedImageFormat.Png, 100);

        public byte[] EncodeToJPG(int quality = 75) => Encode(SKEncodedImageFormat.Jpeg, quality);

        byte[] Encode(SKEncodedImageFormat format, int quality)
        {
            using SKData d = bitmap.Encode(format, quality);
            return d.ToArray();
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
    }

    public class Renderer : Component
    {
        [NonSerialized]
        Material instance;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get => instance ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material();
            set => instance = sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        public void SetPositions(Vector3[] p) => Array.Copy(p, positions, Math.Min(p.Length, positions.Length));
        public Vector3 GetPosition(int index) => positions[index];
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        // The first enabled camera of an active object tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled)
                        continue;
                    if (c.gameObject.tag == "MainCamera")
                        return c;
                    first ??= c;
                }
                return first;
            }
        }

        // The aspect always follows the screen and the viewport rect here.
        public void ResetAspect() { }

        // Perspective ray from the near plane through a screen pixel (origin bottom-left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // There is no orthographic mode here, so orthographicSize plays no part. Every ray
            // fans out from the position as it would for a perspective camera.
            float w = Screen.width * rect.width, h = Screen.height * rect.height;
            float nx = (pos.x - Screen.width * rect.x) / w * 2 - 1, ny = (pos.y - Screen.height * rect.y) / h * 2 - 1;
            float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3(nx * t * w / h, ny * t, 1);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }
    }
}
