// Stand-in for Unity's textures and sprites (UnityEngine): sizes and rectangles only, no pixels.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        internal int pixelWidth, pixelHeight;
        public virtual int width => pixelWidth;
        public virtual int height => pixelHeight;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            pixelWidth = width;
            pixelHeight = height;
            format = textureFormat;
        }

        // Unity's way to resize a texture (WWW.LoadImageIntoTexture uses it with the image's size).
        public bool Reinitialize(int width, int height)
        {
            pixelWidth = width;
            pixelHeight = height;
            return true;
        }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Reinitialize(width, height);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }   // in pixels, as Unity gives it
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// The rect is not checked against the texture's size; Unity throws an ArgumentException
        /// when the rect lies outside the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (ReferenceEquals(texture, null))
            {
                Debug.LogError("Invalid texture used for Sprite.Create");
                return null;
            }
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }
}
