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
    // Each test runs in a new folder with a copy of data/, changed by "name = value" (a tunable;
    // no value drops it) and "file:text".
    static class TestData
    {
        public static StringWriter Log;

        public static void Make(params string[] changes)
        {
            string root = Path.Combine(Path.GetTempPath(), "desert-" + Guid.NewGuid());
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
                int equals = change.IndexOf(" =");
                int colon = change.IndexOf(':');
                if (equals > 0)
                {
                    tunables.RemoveAll(line => line.StartsWith(change.Substring(0, equals + 2)));
                    tunables.Add(change);
                }
                else
                {
                    File.WriteAllText(root + "/data/" + change.Substring(0, colon), change.Substring(colon + 1));
                }
            }
            File.WriteAllLines(root + "/data/tunables.txt", tunables);
            Directory.SetCurrentDirectory(root);
            Logger.ProgramErrorState = Logger.ErrorState.ENGINE_RUNNING;
            Log = new StringWriter();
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
                image.Save("data/" + file);
            }
        }

        // Runs the launcher's window until it closes; returns how long it ran.
        public static double RunWindow(Action<MuffinLauncher.MainWindow> closing = null)
        {
            var watch = Stopwatch.StartNew();
            using (var window = new MuffinLauncher.MainWindow())
            {
                window.Closing += (sender, e) => closing?.Invoke(window);
                window.Run(60.0);
            }
            return watch.Elapsed.TotalSeconds;
        }

        // A hidden window of the demo's resolution whose GL context the demo loads into.
        public static GameWindow Window()
        {
            return new GameWindow(960, 540, GraphicsMode.Default, "test", GameWindowFlags.Default, DisplayDevice.Default, 3, 3, GraphicsContextFlags.ForwardCompatible);
        }

        public static Demo LoadDemo()
        {
            var demo = new Demo();
            Assert.True(demo.OnLoad(), Log.ToString());
            demo.OnUpdateFrame();
            demo.OnRenderFrame();
            return demo;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Whether anything was drawn where the demo camera sees the point (x, y in pixels when
        // screen is set).
        public static bool Drawn(Vector3 point, bool screen = false)
        {
            if (!screen)
            {
                CameraComponent camera = Renderer.GetSingleton().GetDemoCamera();
                Vector4 clip = new Vector4(point, 1.0f) * camera.ViewMatrix * camera.ProjectionMatrix;
                point = new Vector3((clip.X / clip.W + 1.0f) * 480.0f, (clip.Y / clip.W + 1.0f) * 270.0f, 0.0f);
            }
            var pixel = new byte[4];
            GL.ReadPixels((int)point.X, (int)point.Y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixel);
            return pixel[0] + pixel[1] + pixel[2] > 0;
        }
    }
}
