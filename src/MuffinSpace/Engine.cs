/*
 * Owns the engine subsystems and runs the update and frame steps around them. The constructor
 * hands the sync system to the renderer singleton, which camera syncing needs. OnLoad must run
 * once a GL context exists, as it sets GL state, loads material textures and opens audio.
 * StartFrame and EndFrame bracket the drawing of a frame, and OnCleanupAndExit closes audio.
 */
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace MuffinSpace
{
    public class Engine
    {
        private TunableManager tunableManager;
        private AssetManager assetManager;
        private SyncSystem syncSystem;
        private AudioSystem audioSystem;

        public Engine()
        {
            tunableManager = new TunableManager();
            assetManager = new AssetManager();
            syncSystem = new SyncSystem();
            audioSystem = new AudioSystem();
            Renderer.GetSingleton().SetSyncSystem(syncSystem);
        }

        public TunableManager GetTunableManager()
        {
            return tunableManager;
        }

        public AssetManager GetAssetManager()
        {
            return assetManager;
        }

        public SyncSystem GetSyncSystem()
        {
            return syncSystem;
        }

        public AudioSystem GetAudioSystem()
        {
            return audioSystem;
        }

        public Renderer GetRenderer()
        {
            return Renderer.GetSingleton();
        }

        public void OnLoad()
        {
            GL.Enable(EnableCap.DepthTest);
            // Standard alpha blending: result = src * alpha + dst * (1 - alpha).
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // Lets shaders set gl_PointSize for point meshes such as stars and particles.
            GL.Enable(EnableCap.ProgramPointSize);
            MaterialManager.GetSingleton().LoadMaterials("materials.mtl");
            audioSystem.Open();
        }

        public void OnResize(int width, int height)
        {
            Renderer.GetSingleton().ResizeScreen(width, height);
        }

        public EngineState OnUpdateFrame()
        {
            // Sync advances before the exit checks, so the end of the song is seen on the same
            // update.
            syncSystem.Update();
            // Escape is checked first, so it wins over a finished song.
            if (Keyboard.GetState().IsKeyDown(Key.Escape))
            {
                return EngineState.ENGINE_EXIT;
            }
            if (syncSystem.IsSongOver())
            {
                return EngineState.DemoCompleted;
            }
            return EngineState.ENGINE_RUNNING;
        }

        public void StartFrame()
        {
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        }

        public void EndFrame()
        {
            // Logs at most one pending error code per frame.
            ErrorCode error = GL.GetError();
            if (error != ErrorCode.NoError)
            {
                Logger.LogInfo("GL error: " + error);
            }
        }

        public void OnCleanupAndExit()
        {
            audioSystem.Close();
            Logger.LogPhase("Engine cleaned up");
        }
    }
}
