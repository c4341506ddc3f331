// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, TextureFormat and Sprite: textures know their size
// (LoadImage reads it from the PNG or JPEG header), sprites their texture and rectangle. No pixels are kept.
namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size of a PNG or JPEG image. Other data fails and leaves the 8x8 error texture, as Unity does.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            bool ok = ImageSize(data, out w, out h);
            width = ok ? w : 8;
            height = ok ? h : 8;
            return ok;
        }

        static int BigEndian(byte[] d, int i, int n)
        {
            int v = 0;
            for (int k = 0; k < n; k++) v = (v << 8) | d[i + k];
            return v;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            // PNG: signature, then the IHDR chunk with width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = BigEndian(d, 16, 4);
                h = BigEndian(d, 20, 4);
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to the start-of-frame marker.
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + BigEndian(d, i + 2, 2);
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>Pivot in pixels from the bottom-left of the rectangle.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>Box in local units, placed around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>A sprite over rect of the texture; pivot is relative (0..1) to the rectangle.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : "",
            };
        }
    }
}
