/*
 * Holds a camera's placement and builds its view and projection matrices. The projection reads the
 * renderer's current aspect ratio, so it must be rebuilt after a resize. FOV is in degrees, and
 * Direction need not be unit length, since only Position + Direction is used as the look target.
 */
using OpenTK;

namespace MuffinSpace
{
    public class CameraComponent
    {
        public float FOV = 60.0f;
        public float Speed;
        public float SpeedStep;
        public float Near = 0.1f;
        public float Far = 1000.0f;
        public Vector3 Position;
        public Vector3 Direction = -Vector3.UnitZ;
        public Matrix4 ViewMatrix = Matrix4.Identity;
        public Matrix4 ProjectionMatrix = Matrix4.Identity;

        public void EnablePerspective()
        {
            ProjectionMatrix = Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(FOV), Renderer.GetSingleton().GetAspectRatio(), Near, Far);
        }

        public void CreateMatrices()
        {
            ViewMatrix = Matrix4.LookAt(Position, Position + Direction, Vector3.UnitY);
            EnablePerspective();
        }
    }
}
