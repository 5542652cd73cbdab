// Stands in for UnityEngine's asset types (textures, sprites, audio, text, fonts, shaders): blank placeholders.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        public int width { get; set; } = 4;
        public int height { get; set; } = 4;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing is decoded: the texture stays blank, taking a PNG's size from its header as Unity takes the image's;
        // true when there were bytes.
        public bool LoadImage(byte[] bytes)
        {
            if (bytes != null && bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[12] == (byte)'I' && bytes[15] == (byte)'R')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            return bytes != null && bytes.Length > 0;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
        }
    }

    public enum AudioType
    {
        UNKNOWN = 0,
        MPEG = 13
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        // The playing time a PCM WAV file's header gives (data size / byte rate); 0 for anything else.
        internal static float WavLength(byte[] b)
        {
            if (b == null || b.Length < 44 || System.Text.Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                return 0f;
            }
            int byteRate = System.BitConverter.ToInt32(b, 28);
            return byteRate > 0 ? System.BitConverter.ToInt32(b, 40) / (float)byteRate : 0f;
        }

        // There is no audio data to decode: a placeholder clip counts as loaded.
        public bool LoadAudioData()
        {
            return true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
    }

    public class Font : Object
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}
