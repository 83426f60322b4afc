// Stand-in for the engine's Texture2D: LoadImage takes the width and height from a PNG header.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D (int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage (byte[] data)
        {
            if (data == null || data.Length < 24 || data [1] != 'P' || data [2] != 'N' || data [3] != 'G')
                return false;
            width = data [16] << 24 | data [17] << 16 | data [18] << 8 | data [19];
            height = data [20] << 24 | data [21] << 16 | data [22] << 8 | data [23];
            return true;
        }
    }
}
