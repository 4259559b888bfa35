/*
 * Builds and draws the city meshes: a palace model, a cube and a quad placed relative to the cube.
 * Load reads models, materials, shaders and transforms from the tunable manager, gives the palace
 * height-based texture coordinates, and looks up the "Alpha" sync track and the palace shader's
 * ucTexAlpha uniform. Update turns the track value into palaceAlphaValue, which Draw writes into
 * that uniform. Load must run first, since every other member dereferences the meshes it creates.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using MuffinSpace;

namespace DesertDemo
{
    /// <summary>
    /// Contains objects that appear in the beginning.
    /// </summary>
    public class CityScene
    {
        private DrawableMesh palaceMesh;
        private DrawableMesh cubeMesh;
        private DrawableMesh despairText;

        private SyncTrack palaceAlphaTrack;
        /// <summary>
        /// Location of ucTexAlpha in the palace shader, looked up once in Load and reused on every
        /// Draw.
        /// </summary>
        private int palaceAlphaLocation;
        private float palaceAlphaValue;

        public bool Load(AssetManager ass, TunableManager tm, SyncSystem syncer)
        {
            // Create the palace
            MeshData palaceMeshData = MeshDataGenerator.CreateFromFile(
                tm.GetString("city.palace_model"), false, false, true, false);

            // A first pass finds the palace's vertical extent so the second pass can normalise
            // heights against it.
            float minY = 1000.0f;
            float maxY = -1000.0f;
            for (int i = 0; i < palaceMeshData.positions.Count; i++)
            {
                float y = palaceMeshData.positions[i].Y;
                if (y > maxY)
                {
                    maxY = y;
                }
                if (y < minY)
                {
                    minY = y;
                }
            }

            Logger.LogInfo("Creating texcoords for palace");
            float range = maxY - minY;
            palaceMeshData.texCoords = new System.Collections.Generic.List<Vector2>();
            palaceMeshData.hasTexCoordData = true;

            // Apply heuristic
            for (int i = 0; i < palaceMeshData.positions.Count; i++)
            {
                float y = palaceMeshData.positions[i].Y;
                // Height maps linearly onto U, with V fixed at 0.5: with minY -2 and maxY 6, a
                // vertex at y 2 gets (0.5, 0.5), the lowest vertex U 0 and the highest U 1.
                float yval = (y - minY) / range;
                palaceMeshData.texCoords.Add(new Vector2(yval, 0.5f));
            }
            palaceMeshData.GenerateBufferHandles();

            palaceMesh = ass.CreateMesh(
                "palace",
                palaceMeshData,
                tm.GetString("city.palace_material"),
                ass.GetShaderProgram(tm.GetString("city.palace_shader")),
                tm.GetVec3("city.palace_position"));
            palaceMesh.Transform.Scale = tm.GetVec3("city.palace_scale");

            // Create alpha stuff
            palaceAlphaTrack = syncer.GetTrack("Alpha");
            palaceAlphaLocation = palaceMesh.ShaderProgram.GetCustomUniformLocation("ucTexAlpha");

            // Create the cube
            cubeMesh = ass.CreateMesh(
                "cube",
                MeshDataGenerator.CreateCubeMesh(tm.GetVec3("city.cube_size"), true, true, true),
                tm.GetString("city.cube_material"),
                ass.GetShaderProgram(tm.GetString("city.cube_shader")),
                tm.GetVec3("city.cube_position"));

            // Create the particle quad
            despairText = ass.CreateMesh("despair_particles",
                                         MeshDataGenerator.CreateQuadMesh(true, true),
                                         tm.GetString("city.despair_particle_material"),
                                         ass.GetShaderProgram(tm.GetString("city.cube_shader")),
                                         GetCubePosition() + tm.GetVec3("city.despair_particle_position"));
            // The quad's position came from GetCubePosition, so the cube has to be created before
            // it; the tunable quad position is an offset from the cube.
            despairText.Transform.Scale = tm.GetVec3("city.despair_particle_scale");
            return true;
        }

        public void Update(SyncSystem sync)
        {
            float trackVal = sync.GetTrackValue(palaceAlphaTrack);
            // The raw track value goes through SyncSystem.DivideToPages with 1.0 and 6; the result
            // is only stored here and reaches the shader in Draw.
            palaceAlphaValue = SyncSystem.DivideToPages(1.0f, 6, trackVal);
        }
        
        public void Draw(Renderer re)
        {
            re.RenderObject(cubeMesh);
            re.RenderObject(despairText);

            // Handle custom uniforms
            re.SetActiveShader(palaceMesh.ShaderProgram);
            // The palace program is made active first so the alpha is set on the program the
            // palace is then drawn with.
            palaceMesh.ShaderProgram.SetFloatUniform(palaceAlphaLocation, palaceAlphaValue);

            re.RenderObject(palaceMesh);
        }

        public Vector3 GetCubePosition()
        {
            return cubeMesh.Transform.Translation.Xyz;
        }

        public void SetCubePositionY(float ypos)
        {
            Vector3 xzPos = GetCubePosition();
            // Only Y changes: the cube keeps its X and Z, while the quad takes the cube's X and
            // the new Y but keeps its own Z, so its Z offset from Load survives and its X offset
            // does not.
            cubeMesh.Transform.Translation = new Vector4(xzPos.X, ypos, xzPos.Z, 1.0f);
            despairText.Transform.Translation = new Vector4(xzPos.X, ypos, despairText.Transform.Translation.Z, 1.0f);
        }
    }
}
