/*
 * Checks track interpolation and holding against real elapsed time, and manual mode's camera
 * advance. It also checks that music plays until the demo stops, and that the camera sits on its
 * frames at the track elevation above the terrain.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using MuffinSpace;
using OpenTK;
using OpenTK.Audio.OpenAL;
using Xunit;
using static DesertDemo.Tests.TestData;

namespace DesertDemo.Tests
{
    public class TimelineTests
    {
        [Fact]
        public void TracksInterpolateBetweenAndHoldBeyondTheirKeys()
        {
            Make("tracks/ramp.track:0 0\n1000 1000\n", "tracks/ends.track:0 5\n0.01 7\n", "tracks/later.track:1000 3\n");
            var sync = new SyncSystem();
            sync.Start("tracks/");
            // 60 bpm and one row a beat make the row equal the seconds, so ramp should read the
            // elapsed time.
            sync.SetAudioProperties(60, 10, 1);
            var watch = Stopwatch.StartNew();
            sync.Update();
            Thread.Sleep(100);
            // After at least 0.1 s of sleep, ramp lies between 0.1 and the time since the clock
            // began.
            Assert.InRange(sync.GetTrackValue(sync.GetTrack("ramp")), 0.1f, (float)watch.Elapsed.TotalSeconds);
            // The row is past 0.01, the last key of ends, so its last value 7 holds. The only key
            // of later is at 1000, so before it the first value 3 holds.
            Assert.Equal(7.0f, sync.GetTrackValue(sync.GetTrack("ends")));
            Assert.Equal(3.0f, sync.GetTrackValue(sync.GetTrack("later")));
        }

        [Fact]
        public void ManualModeReadsZeroAndAdvancesTheCameraByItsRate()
        {
            Make();
            SyncSystem sync = new Engine().GetSyncSystem();
            sync.StartManual();
            sync.SetManualSceneAdvanceRate(10.0f);
            Renderer.GetSingleton().SetCameraFrames(new List<PosAndDir>() { new PosAndDir(Vector3.Zero, Vector3.UnitZ), new PosAndDir(new Vector3(100, 0, 0), Vector3.UnitZ) });
            var watch = Stopwatch.StartNew();
            sync.Update();
            Thread.Sleep(50);
            Renderer.GetSingleton().SyncCameraFrame(position => 0, 0);
            // Rate 10 frames a second with 100 units between frames means 50 ms gives at least 0.5
            // frames, or X 50, and at most seconds × 1000.
            Assert.InRange(Renderer.GetSingleton().GetDemoCamera().Position.X, 50.0f, (float)watch.Elapsed.TotalSeconds * 1000.0f);
            // Manual mode reads no track files, so any track is empty and reads 0.
            Assert.Equal(0.0f, sync.GetTrackValue(sync.GetTrack("Alpha")));
        }

        [Fact]
        public void TheMusicPlaysUntilTheDemoStops()
        {
            Make();
            WithDemo(demo =>
            {
                int source = Field<Audio>(demo, "music").source;
                Thread.Sleep(300);
                float offset;
                AL.GetSource(source, ALSourcef.SecOffset, out offset);
                Assert.Equal(ALSourceState.Playing, AL.GetSourceState(source));
                Assert.True(offset > 0.1f);
                // Stop is expected to stop the music source at once.
                demo.Stop();
                Assert.Equal(ALSourceState.Stopped, AL.GetSourceState(source));
            });
        }

        [Fact]
        public void TheCameraFollowsTheFramesAboveTheTerrain()
        {
            Make("tracks/camera_frame.track:0 0.5\n", "tracks/camera_elev.track:0 7\n");
            WithDemo(demo =>
            {
                Vector3 position = Renderer.GetSingleton().GetDemoCamera().Position;
                float terrain = Field<DesertScene>(demo, "terrainScene").GetTerrainHeight(new Vector3(-20, 0, 87.5f));
                Assert.Equal(new Vector3(-20, terrain + 7, 87.5f), position);
                Assert.True(terrain > 0.0f);
            });
        }
    }
}
