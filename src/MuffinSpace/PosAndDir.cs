/*
 * One camera keyframe; Renderer.SyncCameraFrame blends position and direction between neighbouring
 * frames.
 */
using OpenTK;

namespace MuffinSpace
{
    public class PosAndDir
    {
        public Vector3 position;
        public Vector3 direction;

        public PosAndDir(Vector3 framePosition, Vector3 frameDirection)
        {
            position = framePosition;
            direction = frameDirection;
        }
    }
}
