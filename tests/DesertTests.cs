/*
 * Checks the desert scene after one update and one render of the demo. It covers the terrain's
 * height from the dune and mountain maps, its chopped parts and levels of detail, and the sky,
 * light and fog values taken from tracks. It also checks what the GUI draws for the fade and the
 * group-name particles. Tests set up tunables, tracks and images with Make and Image, then read
 * private fields by reflection and pixels with Drawn.
 */
using System;
using System.Drawing;
using System.Linq;
using MuffinSpace;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;
using static DesertDemo.Tests.TestData;

namespace DesertDemo.Tests
{
    public class DesertTests
    {
        [Fact]
        public void TheTerrainIsTheHigherOfDunesAndMountainsInTheCroppedMap()
        {
            Make("desert.map_part_crop = 8", "desert.map_part_size = 4", "desert.map_scale = 80 80", "desert.mountains_max_height = 20");
            Image("dunes.png", 16, 16, (x, y) => Color.FromArgb(128, 128, 128));
            Image("mountains.png", 16, 16, (x, y) => Color.FromArgb(x * 16, x * 16, x * 16));
            // The expected height at a column is the larger of the gray dunes scaled by 8 and the
            // column's mountain brightness scaled by 20. Column 0 gives 4.02 from the dunes, and
            // column 6 gives 96 / 255 × 20 ≈ 7.53 from the mountains.
            Func<int, float> height = x => Math.Max(128 / 255.0f * 8, x * 16 / 255.0f * 20);
            WithDemo(demo =>
            {
                var desert = Field<DesertScene>(demo, "terrainScene");
                // Parts 80 wide from x -80, cells 20: these are over columns 0 and 6.
                Assert.Equal(height(0), desert.GetTerrainHeight(new Vector3(-75, 0, 5)), 3);
                Assert.Equal((height(6) + height(7)) / 2, desert.GetTerrainHeight(new Vector3(45, 0, 25)), 3);
                // A point at z -10 lies outside every part, and the expected result is its own Y
                // of 50.
                Assert.Equal(50.0f, desert.GetTerrainHeight(new Vector3(0, 50, -10)));
            });
        }

        [Fact]
        public void ChoppedPartsGetCoarserLodsAndHeightTexCoords()
        {
            Make("desert.map_part_crop = 8", "desert.map_part_size = 4", "desert.map_lod_levels = 1");
            WithDemo(demo =>
            {
                var meshes = Field<Model>(Field<DesertScene>(demo, "terrainScene"), "terrain").meshes;
                Assert.Equal(new Vector3(0, 0, 400), meshes[3].Transform.Translation.Xyz);
                // Crop 8 with parts of 4 gives four parts of 4 × 4 = 16 vertices. One LOD level
                // expects 4, a 2 × 2 grid such as GenerateLod makes with step 2.
                Assert.All(meshes, mesh => Assert.Equal(new[] { 16, 4 }, mesh.Lods.Select(lod => lod.positions.Count)));
                MeshData part = meshes[1].Lods[1];
                // The expected tex coord X of each vertex is its height over 80, which is what
                // CreateHeightScaleTexCoords gives with maxHeight 80.
                Assert.Equal(part.positions.Select(p => p.Y / 80), part.texCoords.Select(t => t.X));
            });
        }

        /// <summary>
        /// Reads back a float uniform by its GLSL name from the program's current state.
        /// </summary>
        static float Uniform(ShaderProgram program, string name)
        {
            float value;
            GL.GetUniform(program.programHandle, program.GetCustomUniformLocation(name), out value);
            return value;
        }

        [Fact]
        public void SkyLightFogAndStarsFollowTheirTracksAndTheCamera()
        {
            // Each track has a single key at row 0, so SyncTrack holds that value for the whole
            // test.
            Make("tracks/Sky_Rot.track:0 0.25\n", "tracks/ambient.track:0 0.4\n", "tracks/intensity.track:0 0.7\n", "tracks/sky_tex.track:0 0.8\n", "tracks/sky_color.track:0 0.3\n", "tracks/camera_far.track:0 250\n");
            WithDemo(demo =>
            {
                var desert = Field<DesertScene>(demo, "terrainScene");
                CameraComponent camera = Renderer.GetSingleton().GetDemoCamera();
                Light sun = Field<Light>(desert, "sunLight");
                // A quarter round the axis 1 0 0 turns the sun from up to along Z.
                Assert.Equal(0.0f, sun.Direction.Y, 4);
                Assert.Equal(1.0f, Math.Abs(sun.Direction.Z), 4);
                Assert.Equal(new[] { 0.4f, 0.7f, 250.0f }, new[] { sun.Ambient, sun.Intensity, camera.Far });
                ShaderProgram sky = Field<DrawableMesh>(desert, "skySphere").ShaderProgram;
                ShaderProgram ground = Field<Model>(desert, "terrain").meshes[0].ShaderProgram;
                // The expected values repeat the track keys: sky_tex 0.8, sky_color 0.3 and
                // camera_far 250.
                Assert.Equal(new[] { 0.8f, 0.3f, 250.0f, 0.3f }, new[] { Uniform(sky, "ucTexYMax"), Uniform(sky, "ucTexture"), Uniform(ground, "ucCameraFar"), Uniform(ground, "ucSkyColor") });
                // The star sphere is expected to be centred on the camera.
                Assert.Equal(camera.Position, Field<DrawableMesh>(desert, "starSphereMesh").Transform.Translation.Xyz);
            });
        }

        [Fact]
        public void TheFadeCoversTheScreenAndTheGroupNameFadesInOnPageZero()
        {
            Make("tracks/Fade.track:0 1\n", "tracks/Alpha.track:0 0.9\n");
            WithDemo(demo =>
            {
                // With Fade at 1 and Alpha at 0.9, one GUI point is expected to be drawn and the
                // two others left black.
                Assert.True(Drawn(new Vector3(-0.58f, 0.35f, 0), true));
                Assert.False(Drawn(new Vector3(-0.78f, -0.1f, 0), true));
                Assert.False(Drawn(new Vector3(-1.7f, -0.9f, 0), true));
            });
        }

        [Theory]
        [InlineData(1.5f, 0.25f, true)]
        [InlineData(1.0f, 0.0f, false)]
        public void GroupParticlesFlyToTheirEndWhilePageOneIsUnderWay(float alpha, float wayToEnd, bool drawn)
        {
            Make("tracks/Fade.track:0 1\n", "tracks/Alpha.track:0 " + alpha + "\n", "desert.gui_alpha_start = -10", "desert.group_particle_dir = 0 0 0", "desert.group_particle_random = 0", "desert.group_particle_window = 0", "desert.group_particle_lifetime = 1", "desert.group_particle_endpos = 0.9 0.5 0");
            Image("text_alpha.png", 64, 16, (x, y) => x == 32 && y == 0 ? Color.White : Color.Black);
            WithDemo(demo =>
            {
                var particles = Field<DrawableMesh>(Field<DesertScene>(demo, "terrainScene"), "groupNameParticles");
                // Zero direction, randomness and window, with one white pixel in the text image,
                // leave a single particle.
                Vector3 start = Assert.Single(particles.Lods[0].positions);
                // Alpha 1.5 expects the particle a quarter of the way to its end and drawn. Alpha
                // 1.0 expects it at its start and not drawn.
                Vector3 position = start + (new Vector3(0.9f, 0.5f, 0) - start) * wayToEnd;
                // By the name's scale 1.2 0.3 and place 0 0.35.
                Assert.Equal(drawn, Drawn(new Vector3(position.X * 1.2f, position.Y * 0.3f + 0.35f, 0), true));
            });
        }
    }
}
