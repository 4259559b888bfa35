/*
 * Uploads a bitmap as a 2D OpenGL texture with linear filtering and edge clamping. The bitmap
 * passed in is flipped in place and stays flipped.
 */
using System.Drawing;
using System.Drawing.Imaging;
using OpenTK.Graphics.OpenGL;

namespace MuffinSpace
{
    public class TextureMap
    {
        public int textureGL;

        public TextureMap(Bitmap image)
        {
            // GL reads the first row as the bottom one.
            image.RotateFlip(RotateFlipType.RotateNoneFlipY);
            BitmapData pixels = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            textureGL = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, textureGL);
            // LockBits with Format32bppArgb lays each pixel out in memory as blue, green, red and
            // alpha bytes, which is why the upload format is Bgra.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, image.Width, image.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, pixels.Scan0);
            image.UnlockBits(pixels);
            // No mipmaps are made, so the min filter must be a non-mipmap one such as Linear;
            // otherwise the texture is incomplete and samples as black.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
        }
    }
}
