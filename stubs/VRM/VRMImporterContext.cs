// Stand-in for UniVRM 0.x's VRMImporterContext: checks and keeps the GLB it is given; loading makes an empty avatar root.
using System;
using System.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace VRM
{
    public class VRMImporterContext
    {
        byte[] glb;

        /// The GLB's JSON chunk (glTF + VRM extension), as parsed.
        public string Json { get; private set; }

        public GameObject Root { get; private set; }

        public void ParseGlb(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 20 || Encoding.ASCII.GetString(bytes, 0, 4) != "glTF"
                || Encoding.ASCII.GetString(bytes, 16, 4) != "JSON")
            {
                throw new FormatException("not a GLB file");
            }
            int length = BitConverter.ToInt32(bytes, 12);
            Json = Encoding.UTF8.GetString(bytes, 20, Math.Min(length, bytes.Length - 20));
            glb = bytes;
        }

        public object ReadMeta(bool createThumbnail = false) => Json;

        /// Makes Root (named "VRM", inactive until ShowMeshes) on the next frame, then calls onLoaded.
        public void LoadAsync(Action onLoaded, Action<Exception> onError = null)
        {
            PlayerLoopHelper.NextFrame(() =>
            {
                if (glb == null)
                {
                    var error = new InvalidOperationException("ParseGlb first");
                    if (onError == null)
                    {
                        throw error;
                    }
                    onError(error);
                    return;
                }
                Root = new GameObject("VRM");
                Root.SetActive(false);
                onLoaded?.Invoke();
            });
        }

        public void ShowMeshes() => Root?.SetActive(true);
    }
}
