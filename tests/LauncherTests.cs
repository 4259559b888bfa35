using System.Diagnostics;
using System.IO;
using System.Threading;
using MuffinSpace;
using Xunit;

namespace DesertDemo.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void StartAppliesTheSettingsAndClosesAtTheSongsEnd()
        {
            TestData.Make("demosettings.resolution = 320 200", "demosettings.updates_per_second = 30", "audio.length_seconds = 2");
            string size = null;
            double seconds = TestData.RunWindow(window => size = window.ClientSize.Width + "x" + window.ClientSize.Height + "@" + window.TargetUpdateFrequency);
            Assert.Equal("320x200@30", size);
            Assert.InRange(seconds, 2.0, 30.0);
            Assert.Equal(Logger.ErrorState.ENGINE_RUNNING, Logger.ProgramErrorState);
            Assert.Contains("Desert scene loaded", TestData.Log.ToString());
        }

        [Fact]
        public void WithoutDataTheWindowCloses()
        {
            TestData.Make();
            Directory.Delete("data", true);
            TestData.RunWindow();
            Assert.Contains("Did not find data directory, cannot load Demo", TestData.Log.ToString());
        }

        [Fact]
        public void AMissingTunableIsNamedAndTheWindowCloses()
        {
            TestData.Make("duct.road_width =");
            TestData.RunWindow();
            Assert.Contains("duct.road_width", TestData.Log.ToString());
            Assert.Contains("Demo loading failed", TestData.Log.ToString());
        }

        [Fact]
        public void EscapeStopsTheDemoAndClosesTheWindow()
        {
            TestData.Make();
            var press = new Thread(() =>
            {
                Thread.Sleep(4000);
                Process.Start("xdotool", "keydown Escape").WaitForExit();
            });
            press.Start();
            double seconds = TestData.RunWindow();
            Process.Start("xdotool", "keyup Escape").WaitForExit();
            Assert.InRange(seconds, 4.0, 20.0);
            Assert.Contains("Engine cleaned up", TestData.Log.ToString());
        }
    }
}
