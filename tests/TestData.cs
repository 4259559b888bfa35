/*
 * Gives every test its own copy of the data folder and a fresh log. It then runs the launcher
 * window, or a bare demo in a GL window, and inspects it by reflection and pixel reads. Tests
 * share the current folder, the Logger state, console output and the renderer, so parallel runs
 * are turned off and each test starts with Make.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using MuffinSpace;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DesertDemo.Tests
{
    // Each test runs in a new folder with a copy of data/, changed by "name = value" (a tunable)
    // and "file:text".
    static class TestData
    {
        public static StringWriter Log;

        public static void Make(params string[] changes)
        {
            string root = Path.Combine(Path.GetTempPath(), "desert-" + Guid.NewGuid());
            // The data folder is found four levels above the built test assembly.
            string source = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TestData).Assembly.Location), "../../../../data"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = root + "/data" + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var tunables = File.ReadAllLines(root + "/data/tunables.txt").ToList();
            foreach (string change in changes)
            {
                // A change holding " =" is a tunable. Otherwise the part before the first ':' is a
                // path under data and the rest is that file's new text.
                int equals = change.IndexOf(" =");
                int colon = change.IndexOf(':');
                if (equals > 0)
                {
                    // Removes lines that start with the same name and " =", then appends the new
                    // line last, where TunableManager's last-value rule also makes it win.
                    tunables.RemoveAll(line => line.StartsWith(change.Substring(0, equals + 2)));
                    tunables.Add(change);
                }
                else
                {
                    File.WriteAllText(root + "/data/" + change.Substring(0, colon), change.Substring(colon + 1));
                }
            }
            File.WriteAllLines(root + "/data/tunables.txt", tunables);
            // Image writes under data/ relative to this folder, so Make must run before Image.
            Directory.SetCurrentDirectory(root);
            Logger.ProgramErrorState = Logger.ErrorState.ENGINE_RUNNING;
            Log = new StringWriter();
            // Tests search Log for what the program writes to the console.
            Console.SetOut(Log);
        }

        public static void Image(string file, int width, int height, Func<int, int, Color> pixel)
        {
            using (var image = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        image.SetPixel(x, y, pixel(x, y));
                    }
                }
                image.Save("data/" + file, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        // Runs the launcher's window; returns the seconds it ran.
        public static double RunWindow(Action<MuffinLauncher.MainWindow> closing = null)
        {
            var watch = Stopwatch.StartNew();
            using (var window = new MuffinLauncher.MainWindow())
            {
                // The callback sees the window before it is disposed, so its size and rate can
                // still be read.
                window.Closing += (sender, e) => closing?.Invoke(window);
                window.Run(60.0);
            }
            return watch.Elapsed.TotalSeconds;
        }

        // The demo in a hidden window of its size, after a frame when it loads.
        public static void WithDemo(Action<Demo> check, bool loads = true)
        {
            using (new GameWindow(960, 540, GraphicsMode.Default, "test", GameWindowFlags.Default, DisplayDevice.Default, 3, 3, GraphicsContextFlags.ForwardCompatible))
            {
                var demo = new Demo();
                // The log is the failure message, so a load that goes the wrong way shows why.
                Assert.True(demo.OnLoad() == loads, Log.ToString());
                if (loads)
                {
                    demo.OnUpdateFrame();
                    demo.OnRenderFrame();
                }
                // check runs before cleanup, while the rendered frame and GL state are still
                // there.
                check(demo);
                demo.OnCleanupAndExit();
            }
        }

        public static T Field<T>(object owner, string name)
        {
            // Only fields declared on the object's own type are found, and a wrong name ends in a
            // null reference.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Whether anything was drawn around where the demo camera sees the point, or around the
        // point on the gui's screen (x from -aspect to aspect, y from -1 to 1).
        public static bool Drawn(Vector3 point, bool gui = false)
        {
            CameraComponent camera = Renderer.GetSingleton().GetDemoCamera();
            // GUI x is divided by the aspect 960 / 540, so -aspect to aspect maps to -1 to 1.
            // World points go through view and then projection, and are divided by W below.
            Vector4 clip = gui ? new Vector4(point.X * 540 / 960, point.Y, 0, 1) : new Vector4(point, 1) * camera.ViewMatrix * camera.ProjectionMatrix;
            var pixels = new byte[36];
            // Maps -1..1 to 0..960 and 0..540, starting one pixel left and below so the 3 × 3
            // block centres on the point. The screen centre reads pixels 479 to 481 and 269 to
            // 271.
            GL.ReadPixels((int)((clip.X / clip.W + 1) * 480) - 1, (int)((clip.Y / clip.W + 1) * 270) - 1, 3, 3, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            // The 36 bytes are 9 RGBA pixels. Alpha is skipped, and any nonzero colour byte counts
            // as drawn.
            return pixels.Where((value, i) => i % 4 != 3).Any(value => value > 0);
        }
    }
}
