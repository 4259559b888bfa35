/*
 * Checks the aqueduct and city scenes against the terrain height and by drawing each scene alone.
 * It also checks that a broken shader, tunable, material, model or texture makes the load fail
 * with its name in the log.
 */
using System;
using MuffinSpace;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;
using static DesertDemo.Tests.TestData;

namespace DesertDemo.Tests
{
    public class SceneTests
    {
        // Draws one scene alone on black, seen from position along +Z.
        static void DrawAlone(Action<Renderer> draw, Vector3 position)
        {
            CameraComponent camera = Renderer.GetSingleton().GetDemoCamera();
            camera.Position = position;
            camera.Direction = Vector3.UnitZ;
            // The matrices are rebuilt after moving the camera, so Drawn projects points with the
            // new view.
            camera.CreateMatrices();
            // Clearing depth as well keeps the earlier frame from hiding this scene.
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            draw(Renderer.GetSingleton());
        }

        [Fact]
        public void TheAqueductStandsInTwoRowsWithTheGateOnTheTerrain()
        {
            Make();
            WithDemo(demo =>
            {
                var duct = Field<DuctScene>(demo, "ductScene");
                Vector3 gate = duct.GetGatePosition();
                duct.SetGatePositionY(gate.Y);
                Assert.Equal(Field<DesertScene>(demo, "terrainScene").GetTerrainHeight(new Vector3(0, 0, 230)), gate.Y);
                Assert.Equal(gate + new Vector3(8, 6, 0), Field<DrawableMesh>(duct, "greets").Transform.Translation.Xyz);
                DrawAlone(duct.Draw, new Vector3(0, 10, 100));
                // From (0, 10, 100) looking along +Z, points 15 to either side at z 140 are
                // expected to be drawn. The middle is expected to be empty, the gap between the
                // two rows.
                Assert.True(Drawn(new Vector3(-15, 5, 140)));
                Assert.True(Drawn(new Vector3(15, 5, 140)));
                Assert.False(Drawn(new Vector3(0, 5, 140)));
                Assert.True(Drawn(gate + new Vector3(-4.5f, 6, 0)));
                Assert.True(Drawn(gate + new Vector3(8, 6, 0)));
            });
        }

        [Fact]
        public void ThePalaceRisesByPageSixOfAlphaBesideTheCubeOnTheTerrain()
        {
            Make("tracks/Alpha.track:0 6.3\n");
            WithDemo(demo =>
            {
                var city = Field<CityScene>(demo, "cityScene");
                Vector3 cube = city.GetCubePosition();
                city.SetCubePositionY(cube.Y);
                // The cube is expected 3 above the terrain at x -25, z 320.
                Assert.Equal(Field<DesertScene>(demo, "terrainScene").GetTerrainHeight(new Vector3(-25, 0, 320)) + 3, cube.Y);
                Assert.Equal(cube + new Vector3(0, 0, -4), Field<DrawableMesh>(city, "despairText").Transform.Translation.Xyz);
                DrawAlone(city.Draw, new Vector3(0, 5, 290));
                Assert.True(Drawn(cube));
                // The palace is 30 high: its lowest 0.3 shows.
                Assert.True(Drawn(new Vector3(0, 2, 325)));
                // 30 × 0.3 = 9, so y 2 is below the risen top and y 12 above it.
                Assert.False(Drawn(new Vector3(0, 12, 325)));
            });
        }

        [Theory]
        [InlineData("shaders/palace.fs:broken", "shaders/palace.fs did not compile")]
        [InlineData("duct.road_width =", "tunable duct.road_width")]
        [InlineData("city.cube_material = marble", "Missing material marble")]
        [InlineData("city.palace_model = tower.obj", "tower.obj")]
        [InlineData("materials.mtl:newmtl default\nmap_Kd sand.png\n", "sand.png")]
        public void ALoadErrorIsNamedAndFailsTheLoad(string change, string logged)
        {
            // "duct.road_width =" leaves an empty value that parsing rejects, logged as a bad
            // value of tunable duct.road_width. The shader change is logged by ShaderProgram's
            // compile check.
            Make(change);
            // Passing false makes WithDemo assert that OnLoad fails and skip the frame.
            WithDemo(demo => Assert.Contains(logged, Log.ToString()), false);
        }
    }
}
