/*
 * Runs the launcher's window end to end. The tunables set the window's size and update rate and
 * the song length closes it. A missing data folder closes it with a log line, and a held Escape
 * key stops the demo.
 */
using System.Diagnostics;
using System.IO;
using MuffinSpace;
using Xunit;
using static DesertDemo.Tests.TestData;

namespace DesertDemo.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void StartAppliesTheSettingsAndClosesAtTheSongsEnd()
        {
            Make("demosettings.resolution = 320 200", "demosettings.updates_per_second = 30", "audio.length_seconds = 2");
            string size = null;
            double seconds = RunWindow(window => size = window.ClientSize.Width + "x" + window.ClientSize.Height + "@" + window.TargetUpdateFrequency);
            Assert.Equal("320x200@30", size);
            Assert.InRange(seconds, 2.0, 30.0);
            Assert.Equal(Logger.ErrorState.ENGINE_RUNNING, Logger.ProgramErrorState);
            // The built launcher, started as its own process under mono, must also exit on its own
            // within 20 seconds.
            Assert.True(Process.Start("mono", typeof(MuffinLauncher.MainWindow).Assembly.Location).WaitForExit(20000));
        }

        [Fact]
        public void WithoutDataTheWindowCloses()
        {
            Make();
            Directory.Delete("data", true);
            RunWindow();
            Assert.Contains("Did not find data directory, cannot load Demo", Log.ToString());
        }

        [Fact]
        public void EscapeStopsTheDemoAndClosesTheWindow()
        {
            Make();
            Process.Start("bash", "-c 'sleep 4; xdotool keydown Escape'");
            double seconds = RunWindow();
            // Releases the key pressed by the background shell so that it does not stay held.
            Process.Start("xdotool", "keyup Escape").WaitForExit();
            Assert.InRange(seconds, 4.0, 20.0);
            Assert.Contains("Engine cleaned up", Log.ToString());
        }
    }
}
