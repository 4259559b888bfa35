/*
 * Holds a scale, a rotation about one axis and a translation, and combines them into a world
 * matrix.
 */
using OpenTK;

namespace MuffinSpace
{
    public class TransformComponent
    {
        public Vector4 Translation = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
        public Vector3 Scale = Vector3.One;
        public Matrix4 rotationTransformMatrix = Matrix4.Identity;
        private Vector3 rotationAxis = Vector3.UnitY;

        /// <summary>
        /// Changing the axis does not rebuild the rotation matrix. The new axis takes effect at the
        /// next SetRotation.
        /// </summary>
        public void SetRotationAxis(Vector3 axis)
        {
            rotationAxis = axis.Normalized();
        }

        public void SetRotation(float radians)
        {
            rotationTransformMatrix = Matrix4.CreateFromAxisAngle(rotationAxis, radians);
        }

        public void SetRotationDegrees(float degrees)
        {
            SetRotation(MathHelper.DegreesToRadians(degrees));
        }

        public Matrix4 GetWorldMatrix()
        {
            // With OpenTK's row vectors, this product scales first, then rotates, then translates.
            // Translation's W is not used.
            return Matrix4.CreateScale(Scale) * rotationTransformMatrix * Matrix4.CreateTranslation(Translation.Xyz);
        }
    }
}
