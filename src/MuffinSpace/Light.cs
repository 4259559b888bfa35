/*
 * A directional light with colour, ambient and intensity factors and a direction, which the
 * renderer sends as shader uniforms while it is the active light.
 */
using OpenTK;

namespace MuffinSpace
{
    public class Light
    {
        public Vector3 Color;
        public float Ambient;
        public float Intensity;
        public Vector3 Direction;

        public static Light CreateDirectionalLight(Vector3 color, float ambient, float intensity, Vector3 direction)
        {
            return new Light() { Color = color, Ambient = ambient, Intensity = intensity, Direction = direction };
        }

        public void SetAmbient(float value)
        {
            Ambient = value;
        }

        public void SetIntensity(float value)
        {
            Intensity = value;
        }
    }
}
