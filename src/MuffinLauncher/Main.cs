/*
 * Starts the demo: Main initialises OpenTK and runs a MainWindow at 60 updates per second. The
 * window asks for an OpenGL 3.3 forward-compatible context, creates the demo in OnLoad and applies
 * its resolution, fullscreen and update-rate settings, or cleans up and exits if loading fails.
 * Update and render frames reach the demo only after a successful load; an end state from an
 * update closes the window, and each render ends by swapping buffers.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;

namespace MuffinLauncher
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            using (Toolkit.Init())
            {
                var demoWindow = new MainWindow();
                demoWindow.Run(60.0);
            }
        }
    }

    public sealed class MainWindow : GameWindow
    {
        DesertDemo.Demo demo;

        /// <summary>
        /// Stays false when demo.OnLoad fails, so update and render frames that still arrive do
        /// nothing.
        /// </summary>
        bool loadOk = false;

        public MainWindow() :
            base(
            1066, // Width
            600, // Height
            GraphicsMode.Default,
            "OpenTK party",
            GameWindowFlags.Default,
            DisplayDevice.Default,
            3, 3, // OpenGL version
            GraphicsContextFlags.ForwardCompatible)
        {
            // Appended directly to the title passed to the base constructor, with no separator.
            Title += "MuffinSpace Demo. OpenGL version: " + GL.GetString(StringName.Version);
            MuffinSpace.Logger.LogPhase("OpenTK initialized. OpenGL version: " +
                GL.GetString(StringName.Version));
            TargetUpdateFrequency = 60.0;
            Location = new Point(0, 0);
        }

        protected override void OnLoad(EventArgs e)
        {
            demo = new DesertDemo.Demo();
            loadOk = demo.OnLoad();
            if (loadOk)
            {
                DemoSettings s = demo.GetDemoSettings();

                // Both at once: under X11, a Height set right after Width still sees the old
                // Width and puts it back.
                ClientSize = new Size((int)s.Resolution.X, (int)s.Resolution.Y);
                
                if (s.Fullscreen)
                {
                    WindowState = WindowState.Fullscreen;
                }

                // Replaces the rate of 60 set in the constructor and passed to Run.
                TargetUpdateFrequency = s.UpdatesPerSecond;
                CursorVisible = false;
                return;
            }

            MuffinSpace.Logger.LogInfo("Demo loading failed, exiting");
            demo.OnCleanupAndExit();
            Exit();
        }

        protected override void OnResize(EventArgs e)
        {
            // Not guarded by loadOk, so the demo is told of size changes even after a failed load.
            demo.OnResize(Width, Height);
        }

        protected override void OnUpdateFrame(FrameEventArgs e)
        {
            if (!loadOk)
                return;

            MuffinSpace.EngineState state = demo.OnUpdateFrame();
            // Both completion states and the exit state close the window; the restart state is
            // treated the same as a normal end.
            if (state == MuffinSpace.EngineState.ENGINE_EXIT ||
                state == MuffinSpace.EngineState.DemoCompleted || 
                state == MuffinSpace.EngineState.DemoCompletedRestart)
            {
                Exit();
            }
        }

        protected override void OnRenderFrame(FrameEventArgs e)
        {
            if (!loadOk)
                return;

            demo.OnRenderFrame();
            SwapBuffers();
        }
    }
}
