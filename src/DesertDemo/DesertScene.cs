/*
 * Builds and animates the desert terrain, sky and title overlay. Load configures both cameras and
 * the camera keyframes. It merges two heightmaps into one, cuts the result into positioned terrain
 * parts with LOD meshes, and creates the sky sphere, star sphere, sun light, black fade quad,
 * title quads and their particle emitters. Each frame, Update copies sync track values into fields
 * that Draw and DrawGui read, so Update should run before the draws of a frame. GetTerrainHeight
 * reads the full-detail mesh of a terrain part; Update hands it to the renderer's camera frame
 * sync, and Demo uses it to set object heights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MuffinSpace;
using OpenTK;
using OpenTK.Input;
using OpenTK.Graphics.OpenGL;

namespace DesertDemo
{
    /// <summary>
    /// Smooths a stream of heights in two stages. One sample is stored every updateFrequenzy calls,
    /// and once updateFrequenzy samples exist their average may become the new target. For example,
    /// with a frequency of 3, samples are taken on calls 3, 6 and 9, and the average is computed on
    /// call 9. On every call the value then steps toward the target by changeSpeed.
    /// </summary>
    public class Spring
    {
        private float value;
        private float targetValue;
        public float changeTrigger;
        public int updateFrequenzy;
        private float changeSpeed;
        private int counter;
        private List<float> samples;

        public Spring(int fr, float start, float trigger, float speed)
        {
            value = start;
            targetValue = value;
            updateFrequenzy = fr;
            changeTrigger = trigger;
            changeSpeed = speed;
            samples = new List<float>(fr);
            counter = 0;
        }

        public float Update(float height)
        {
            counter++;
            if (counter == updateFrequenzy)
            {
                samples.Add(height);
                counter = 0;
            }

            if (samples.Count == updateFrequenzy)
            {
                float avr = 0;
                for (int i = 0; i < samples.Count; i++)
                {
                    avr += samples[i];
                }

                avr /= updateFrequenzy;

                // Dead band: the target only moves when the average leaves the range target ±
                // changeTrigger. Example: with target 50 and trigger 5, an average of 54 keeps 50,
                // while 56 sets the target to 56.
                if(avr - changeTrigger > targetValue || avr + changeTrigger < targetValue)
                {
                    targetValue = avr;
                }
                
                // Samples are cleared after each average, so every averaging window starts empty.
                samples.Clear();
            }

            // The value moves in whole steps and stops once it is within changeSpeed of the
            // target. Example: value 50, speed 2, target 55 gives 52, then 54, then stays at 54,
            // because 56 is not below 55.
            if (value + changeSpeed < targetValue)
            {
                value += changeSpeed;
            }
            else if (value - changeSpeed > targetValue)
            {
                value -= changeSpeed;
            }

            return value;
        }
    }

    public class DesertScene
    {
        private Spring cameraSpring;

        /// <summary>
        /// The default is replaced on every Update by the camera_far track value, clamped to at
        /// least 10.
        /// </summary>
        private float cameraFarDistance = 300.0f;
        private Light sunLight;
        private Model terrain;

        private DrawableMesh skySphere;
        private float skySphereTextureChoice;
        private float skySphereAmbientMax;
        private float skySphereIntensityMax;
        private SyncTrack skySphereTexYMaxTrack;
        private SyncTrack skySphereTextureTrack;
        /// <summary>
        /// Uniform locations are looked up once in Load and set in Draw on every frame.
        /// </summary>
        private int skySphereTexYMaxLocation;
        private int skyTextureLocation;
        private int fogColorLocation;
        private float skySphereTexYMax;
        private Vector3 sunLightBaseRotation;
        private DrawableMesh starSphereMesh;

        private DrawableMesh blackFade;
        private DrawableMesh groupName;
        private DrawableMesh demoName;

        private DrawableMesh groupNameParticles;
        private DrawableMesh demoNameParticles;
        private ParticleEmitter groupEmitter;
        private ParticleEmitter demoNameEmitter;

        private float textAlpha;
        private float blackAlpha;
        /// <summary>
        /// Base alpha added to the title quads' page-based alpha in DrawGui.
        /// </summary>
        private float guiAlphaStart;

        private int locationCameraFarUniform;
        private SyncTrack textAlphaTrack;
        private SyncTrack blackAlphaTrack;
        private SyncTrack skyRotation;
        private SyncTrack cameraFar;

        private SyncTrack lightAmbient;
        private SyncTrack lightIntensity;

        /// <summary>
        /// The next four fields are overwritten by GetTerrainHeight with the corner and full-detail
        /// mesh of the part it last sampled.
        /// </summary>
        private Vector3 terrainPosition;
        /// <summary>
        /// World size of a single terrain part (desert.map_scale), not of the whole terrain.
        /// </summary>
        private Vector2 terrainSize;
        private int terrainDataWidth;
        private int terrainDataDepth;
        private MeshData terrainData;
        private SyncTrack cameraElevation;

        /// <summary>
        /// Returns true on completion; errors inside it are not turned into false. It must run
        /// before GetTerrainHeight, Update or the draw methods, since they use the meshes, tracks
        /// and uniform locations set here.
        /// </summary>
        public bool Load(AssetManager ass, TunableManager tm, SyncSystem syncer, DemoSettings settings)
        {
            CameraComponent flyCam = Renderer.GetSingleton().GetEditorCamera();
            CameraComponent demoCam = Renderer.GetSingleton().GetDemoCamera();

            flyCam.FOV = tm.GetFloat("editor_camera.fov");
            flyCam.Speed = tm.GetFloat("editor_camera.speed");
            flyCam.SpeedStep = tm.GetFloat("editor_camera.speed_step");
            flyCam.Near = tm.GetFloat("editor_camera.near_plane");
            flyCam.Far = tm.GetFloat("editor_camera.far_plane");
            flyCam.Position = tm.GetVec3("editor_camera.start_pos");
            flyCam.CreateMatrices();
            flyCam.EnablePerspective();

            demoCam.FOV = tm.GetFloat("demo_camera.fov");
            demoCam.Speed = tm.GetFloat("demo_camera.speed");
            demoCam.SpeedStep = tm.GetFloat("demo_camera.speed_step");
            demoCam.Near = tm.GetFloat("demo_camera.near_plane");
            demoCam.Far = tm.GetFloat("demo_camera.far_plane");
            demoCam.CreateMatrices();
            demoCam.EnablePerspective();

            // Starts at elevation 50; the sampling frequency, trigger and speed come from the demo
            // camera tunables.
            cameraSpring = new Spring(tm.GetInt("demo_camera.elevation_udpate_frq"), 50.0f, tm.GetFloat("demo_camera.elevation_trigger"), tm.GetFloat("demo_camera.elevation_speed"));

            Logger.LogInfo("Loading demo frames");

            int frameCount = tm.GetInt("camera_frames.amount");
            var camFrames = new List<PosAndDir>();

            // Keyframes are read from numbered keys frame_0 up to amount − 1, each with a position
            // and a direction.
            for (int i = 0; i < frameCount; i++) {
                Vector3 position = tm.GetVec3("camera_frames.frame_" + i + "_pos");
                Vector3 rotation = tm.GetVec3("camera_frames.frame_" + i + "_dir");
                camFrames.Add(new PosAndDir(position, rotation));
            }
            Renderer.GetSingleton().SetCameraFrames(camFrames);

            cameraFar = syncer.GetTrack("camera_far");
            cameraElevation = syncer.GetTrack("camera_elev");

            Logger.LogInfo("Loading desert scene");

            terrain = new Model();

            string duneHeightFile = tm.GetString("desert.dunes_heightmap");
            string mountainsHeightFile = tm.GetString("desert.mountains_heightmap");
            int terrainDataCrop = tm.GetInt("desert.map_part_crop");
            var duneMap = TerrainGenerator.CreateFromFile(duneHeightFile, terrainDataCrop);
            var mountainMap = TerrainGenerator.CreateFromFile(mountainsHeightFile, terrainDataCrop);

            float maxDuneHeight = tm.GetFloat("desert.dunes_max_height");
            float maxMtnHeight = tm.GetFloat("desert.mountains_max_height");

            // Each cell keeps the higher of the scaled dune and mountain heights. Example: dune
            // 0.5 × 20 = 10 and mountain 0.1 × 200 = 20 give 20. The mountain map is indexed with
            // the dune map's dimensions, so it must be at least that large.
            for (int y = 0; y < duneMap.height; y++)
            {
                for (int x = 0; x < duneMap.width; x++)
                {
                    float dunes = duneMap.values[x, y] * maxDuneHeight;
                    float mtns = mountainMap.values[x, y] * maxMtnHeight;

                    duneMap.values[x, y] = Math.Max(dunes, mtns);
                }
            }

            int partSize = tm.GetInt("desert.map_part_size");
            List<HeightMap> dataParts;
            // A part size of 1 or less keeps the map whole, and setting partSize to the map width
            // makes widthPartsAmount 1.
            if (partSize > 1)
            {
                dataParts = TerrainGenerator.ChopHeightMap(duneMap, partSize);
            }
            else
            {
                dataParts = new List<HeightMap>() { duneMap };
                partSize = duneMap.width;
            }
            Logger.LogInfo("Chopped map into " + dataParts.Count + " parts");
            Vector2 terrainScale = tm.GetVec2("desert.map_scale");
            terrainSize = terrainScale;
            int lodLevels = tm.GetInt("desert.map_lod_levels");

            int x_iter = 0;
            int y_iter = 0;

            float vertexMultiplier = 1.0f;

            // Parts per row. Example: width 256 with part size 64 gives 4 parts. terrainStartX is
            // then −2 × scale.X, so each row is centred on X = 0, while rows start at Z = 0 and
            // grow in +Z.
            int widthPartsAmount = duneMap.width / partSize;

            float terrainStartX = -terrainScale.X * widthPartsAmount * 0.5f;
            float terrainStartY = 0.0f;

            string terrainMaterial = tm.GetString("desert.terrain_material");
            ShaderProgram terrainShader = ass.GetShaderProgram(tm.GetString("desert.terrain_shader"));

            // All parts are created with this one shader object, so Draw sets these uniforms once
            // through the first part's shader.
            locationCameraFarUniform = terrainShader.GetCustomUniformLocation("ucCameraFar");
            fogColorLocation = terrainShader.GetCustomUniformLocation("ucSkyColor");

            foreach (HeightMap map in dataParts)
            {
                List<MeshData> lodMeshes = new List<MeshData>(lodLevels);

                MeshData mesh = TerrainGenerator.HeightMapToMesh(map, terrainScale, vertexMultiplier, true);
                TerrainGenerator.CreateHeightScaleTexCoords(ref mesh, maxMtnHeight);
                mesh.GenerateBufferHandles();
                lodMeshes.Add(mesh);
                // These are overwritten for every part, so they end up holding the last part's
                // dimensions; GetTerrainHeight uses them for whichever part it samples.
                terrainDataWidth = map.width;
                terrainDataDepth = map.height;

                // Each LOD is built from the full-detail mesh with multipliers 2, 4, 8 and so on,
                // stopping once the multiplier would exceed half the part's width or height.
                // Example: a 64×64 part with 10 levels gets LODs at 2, 4, 8, 16 and 32, then stops
                // because 64 > 32, so there are 6 meshes in all.
                if (lodLevels > 0)
                {
                    int iterWidth = map.width;
                    int iterHeight = map.height;
                    int lodVertexMultiplier = 2;

                    for (int k = 0; k < lodLevels; k++)
                    {
                        MeshData lodMesh = TerrainGenerator.GenerateLod(lodMeshes[0], iterWidth, iterHeight, lodVertexMultiplier);
                        TerrainGenerator.CreateHeightScaleTexCoords(ref lodMesh, maxMtnHeight);
                        lodMesh.GenerateBufferHandles();
                        lodMeshes.Add(lodMesh);
                        lodVertexMultiplier *= 2;

                        if (lodVertexMultiplier > iterWidth / 2 || lodVertexMultiplier > iterHeight / 2)
                        {
                            break;
                        }
                    }
                }

                // x_iter sets the column along X and y_iter the row along Z. Parts are placed in
                // list order, widthPartsAmount per row.
                Vector3 position = new Vector3(x_iter * terrainScale.X + terrainStartX, 0, y_iter * terrainScale.Y + terrainStartY);

                DrawableMesh drawMesh = ass.CreateMesh("terrain_part", lodMeshes, terrainMaterial, terrainShader, position);
                terrain.AddMesh(drawMesh);

                x_iter++;
                if (x_iter >= widthPartsAmount)
                {
                    x_iter = 0;
                    y_iter++;
                }
            }

            // Black material for the full-screen fade quad, whose alpha DrawGui takes from the
            // Fade track.
            Material blackMaterial = new Material("black_fade");
            blackMaterial.textureMaps[ShaderUniformName.DiffuseTexture] = MaterialManager.GetSingleton().GetColorTextureByName("black");
            MaterialManager.GetSingleton().AddNewMaterial(blackMaterial);

            ShaderProgram guiShader = ass.GetShaderProgram("gui");
            float screenAspectRatio = Renderer.GetSingleton().GetAspectRatio();
            
            blackFade = ass.CreateMesh("fade", MeshDataGenerator.CreateQuadMesh(false, true), blackMaterial.materialName, guiShader, Vector3.Zero);
            // The X scale uses the aspect ratio read here at load time.
            blackFade.Transform.Scale = new Vector3(2.0f * screenAspectRatio, 2.0f, 1.0f);

            Logger.LogInfo("Loading group name");
            groupName = ass.CreateMesh("group_name", MeshDataGenerator.CreateQuadMesh(false, true), "group", guiShader, tm.GetVec3("desert.group_name_pos"));
            groupName.Transform.Scale = tm.GetVec3("desert.group_name_scale");

            bool spawnOnceParticles = true;
            
            Logger.LogInfo("Loading group particles");
            MeshData groupParticlesMesh = MeshDataGenerator.CreatePointMeshFromFile(tm.GetString("desert.group_image"), tm.GetString("desert.group_alpha_image"));

            Logger.LogInfo("Loading group particle emitter");
            ShaderProgram particleGuiShader = ass.GetShaderProgram("particle_gui"); 
            groupEmitter = new ParticleEmitter(
                ref groupParticlesMesh, 
                tm.GetVec3("desert.group_particle_dir"), 
                tm.GetFloat("desert.group_particle_random"), 
                tm.GetFloat("desert.group_particle_window"), 
                tm.GetFloat("desert.group_particle_lifetime"), 
                tm.GetFloat("desert.group_particle_acceleration"), 
                spawnOnceParticles,
                tm.GetVec3("desert.group_particle_endpos"),
                particleGuiShader);

            // The particle mesh takes the title quad's position and scale, so its points line up
            // with the title they belong to.
            groupNameParticles = ass.CreateMesh("group_particles", groupParticlesMesh, tm.GetString("desert.particle_gradient_material"), particleGuiShader, groupName.Transform.Translation.Xyz);
            groupNameParticles.Transform.Scale = groupName.Transform.Scale;

            Logger.LogInfo("Loading demo name");
            demoName = ass.CreateMesh("demo_name", MeshDataGenerator.CreateQuadMesh(false, true), "title", guiShader, tm.GetVec3("desert.demo_name_pos"));
            demoName.Transform.Scale = tm.GetVec3("desert.demo_name_scale");

            MeshData demoParticlesMesh = MeshDataGenerator.CreatePointMeshFromFile(tm.GetString("desert.demo_image"), tm.GetString("desert.demo_alpha_image"));
            demoNameEmitter = new ParticleEmitter(
                ref demoParticlesMesh,
                tm.GetVec3("desert.demo_particle_dir"),
                tm.GetFloat("desert.demo_particle_random"),
                tm.GetFloat("desert.demo_particle_window"),
                tm.GetFloat("desert.demo_particle_lifetime"),
                tm.GetFloat("desert.demo_particle_acceleration"),
                spawnOnceParticles,
                tm.GetVec3("desert.demo_particle_endpos"),
                particleGuiShader);

            demoNameParticles = ass.CreateMesh("demo_particles", demoParticlesMesh, tm.GetString("desert.particle_gradient_material"), particleGuiShader, demoName.Transform.Translation.Xyz);
            demoNameParticles.Transform.Scale = demoName.Transform.Scale;

            Logger.LogInfo("Loading alpha tracks");
            // These two tracks feed blackAlpha and textAlpha in Update, which then drive the fade,
            // the title alphas and the particle emitters.
            blackAlphaTrack = syncer.GetTrack("Fade");
            textAlphaTrack = syncer.GetTrack("Alpha");
            guiAlphaStart = tm.GetFloat("desert.gui_alpha_start");

            sunLight = Light.CreateDirectionalLight(tm.GetVec3("desert.light_color"), tm.GetFloat("desert.light_ambient"), tm.GetFloat("desert.light_intensity"), tm.GetVec3("desert.light_direction"));
            lightAmbient = syncer.GetTrack("ambient");
            lightIntensity = syncer.GetTrack("intensity");

            Logger.LogInfo("Loading sky sphere");
            skySphere = ass.CreateMesh("skysphere", MeshDataGenerator.CreateSkySphere(tm.GetInt("desert.sky_sphere_sections")), tm.GetString("desert.sky_sphere_material"), ass.GetShaderProgram("skysphere"), Vector3.Zero);
            skySphere.Transform.Scale = tm.GetVec3("desert.sky_sphere_scale");
            // Update rotates the sky sphere about this axis and derives the sun direction from the
            // same rotation.
            sunLightBaseRotation = tm.GetVec3("desert.sky_sphere_rotation_axis");
            skySphere.Transform.SetRotationAxis(sunLightBaseRotation);

            skySphereAmbientMax = tm.GetFloat("desert.sky_sphere_ambient_max");
            skySphereIntensityMax = tm.GetFloat("desert.sky_sphere_intensity_max");

            skySphereTexYMaxTrack = syncer.GetTrack("sky_tex");
            skySphereTextureTrack = syncer.GetTrack("sky_color");

            skySphereTexYMaxLocation = skySphere.ShaderProgram.GetCustomUniformLocation("ucTexYMax");
            skyTextureLocation = skySphere.ShaderProgram.GetCustomUniformLocation("ucTexture");
            skyRotation = syncer.GetTrack("Sky_Rot");

            // Update moves this sphere to the demo camera's position every frame.
            starSphereMesh = ass.CreateMesh("stars", MeshDataGenerator.CreateStarSphere(200.0f, 900), "default", ass.GetShaderProgram("texturemesh"), Vector3.Zero);

            Logger.LogInfo("Desert scene loaded");

            return true;
        }
        
        /// <summary>
        /// Throttles debug logging. The check uses the value before the increment, so a log is
        /// printed on every 62nd call and the counter is then reset to 0.
        /// </summary>
        int counter = 0;
        /// <summary>
        /// Returns position.Y unchanged when the point is not strictly inside the chosen part or
        /// the vertex indices fall outside its mesh. Otherwise it returns the plain average of the
        /// four vertices at the corners of the grid cell under the point, so the height is constant
        /// within each cell.
        /// </summary>
        public float GetTerrainHeight(Vector3 position)
        {
            bool print = counter++ > 60;
            if (print) {
                Logger.LogInfo("GetTerrainHeight of " + Logger.PrintVec3(position));
            }
            
            float height = position.Y;

            // The part under the position: the last whose corner is before it.
            DrawableMesh part = terrain.meshes.LastOrDefault(p => p.Transform.Translation.X < position.X && p.Transform.Translation.Z < position.Z) ?? terrain.meshes[0];
            // If no part's corner is below the position in both X and Z, the first part is used.
            // That part has also failed the corner test, so the inside check below rejects the
            // point.
            terrainPosition = part.Transform.Translation.Xyz;
            terrainData = part.Lods[0];

            var cornerToPos = position - terrainPosition;
            // Both vectors reduce to a part's size along one axis, so the ratios below give the
            // point's fraction across the part. Example: corner X −100, size 50 and point X −90
            // give 10 / 50 = 0.2.
            var cornerToWidth = terrainPosition + Vector3.UnitX * terrainSize.X - terrainPosition;
            var cornerToDepth = terrainPosition + Vector3.UnitZ * terrainSize.Y - terrainPosition;

            float cornerDotWidth = cornerToPos.X / cornerToWidth.X;
            float cornerDotDepth = cornerToPos.Z / cornerToDepth.Z;

            if (print) {
                Logger.LogInfo("TerrainPos: " + Logger.PrintVec3(terrainPosition) + " CornerToPos " + Logger.PrintVec3(cornerToPos) + " CornerToWidth " + Logger.PrintVec3(cornerToWidth) + " CornerToDepth " + Logger.PrintVec3(cornerToDepth) + " Dots: (" + cornerDotWidth + ", " + cornerDotDepth + ")");
            }
            
            //is position inside terrain
            if (cornerDotWidth > 0.0f && cornerDotWidth < 1.0f && cornerDotDepth > 0.0f && cornerDotDepth < 1.0f) {
                // compute vertex start index
                float indexX = cornerDotWidth * terrainDataWidth;
                float indexZ = cornerDotDepth * terrainDataDepth;

                // The floor of the fraction times the vertex count picks the cell. Example: 0.2 ×
                // 64 = 12.8 gives cell 12. The start index assumes vertices are laid out row by
                // row, terrainDataWidth per row along Z.
                int cellX = (int)Math.Floor(indexX);
                int cellZ = (int)Math.Floor(indexZ);

                int startIndex = cellX + cellZ * terrainDataWidth;
                int terrainDataPositions = terrainData.positions.Count;
                if (startIndex >= 0 && startIndex < terrainDataPositions) {
                    var startPos = terrainData.positions[startIndex];
                    int indexSecond = startIndex + 1;
                    // The third vertex is one row further in Z, and the fourth is diagonal from
                    // the start vertex.
                    int indexThird = startIndex + terrainDataWidth;
                    int indexFourth = indexThird + 1;
                    //get average height of 4 vertices
                    if (indexSecond < terrainDataPositions && indexThird < terrainDataPositions && indexFourth < terrainDataPositions) {
                        float heightSum = startPos.Y + terrainData.positions[indexSecond].Y + terrainData.positions[indexThird].Y + terrainData.positions[indexFourth].Y;
                        height = heightSum / 4;
                        if (print) {
                            Logger.LogInfo("Terrain height: " + height);
                        }
                    }
                }
            }

            if (print) {
                counter = 0;
            }
            return height;
        }

        public void Update(SyncSystem sync)
        {
            Renderer renderer = Renderer.GetSingleton();

            // Example: a track value of 3 gives a far distance of 10, which keeps the far plane
            // from collapsing toward the camera.
            cameraFarDistance = Math.Max(10.0f, sync.GetTrackValue(cameraFar));

            // The renderer gets GetTerrainHeight as a callback together with the elevation track
            // value for positioning the demo camera.
            renderer.SyncCameraFrame(GetTerrainHeight, sync.GetTrackValue(cameraElevation));

            CameraComponent demoCam = renderer.GetDemoCamera();

            // The star sphere follows the camera, so the camera never moves relative to it.
            starSphereMesh.Transform.Translation = new Vector4(demoCam.Position, 1.0f);

            blackAlpha = sync.GetTrackValue(blackAlphaTrack);
            textAlpha = sync.GetTrackValue(textAlphaTrack);
            
            float rotVal = sync.GetTrackValue(skyRotation);
            // The track value is in turns; 0.25 becomes π/2 radians.
            float rot = rotVal * MathHelper.TwoPi;
            skySphere.Transform.SetRotation(rot);
            // The sun direction is +Y carried through the sky sphere's rotation, so the light
            // follows the rotating sky. W is 0, so any translation is ignored.
            sunLight.Direction = new Vector3(Vector4.UnitY * skySphere.Transform.rotationTransformMatrix);

            skySphereTexYMax = sync.GetTrackValue(skySphereTexYMaxTrack);
            skySphereTextureChoice = sync.GetTrackValue(skySphereTextureTrack);

            sunLight.SetAmbient(sync.GetTrackValue(lightAmbient));
            sunLight.SetIntensity(sync.GetTrackValue(lightIntensity));

            // The title text alpha drives the emitters: the group name uses page 1 and the demo
            // name page 3, each scaled by its emitter's lifetime. DrawGui uses the same pages to
            // decide whether to draw the particles.
            groupEmitter.Update(SyncSystem.DivideToPages(1.0f, 1, textAlpha) * groupEmitter.LifeTime);
            demoNameEmitter.Update(SyncSystem.DivideToPages(1.0f, 3, textAlpha) * demoNameEmitter.LifeTime);
        }

        public void Draw(Renderer re)
        {
            CameraComponent demoCam = re.GetDemoCamera();
            // The far plane is set before the matrices are rebuilt, so this frame's projection
            // uses the current track value.
            demoCam.Far = cameraFarDistance;
            demoCam.CreateMatrices();

            // draw sky sphere
            re.SetActiveShader(skySphere.ShaderProgram);
            skySphere.ShaderProgram.SetFloatUniform(skyTextureLocation, skySphereTextureChoice);
            skySphere.ShaderProgram.SetFloatUniform(skySphereTexYMaxLocation, skySphereTexYMax);
            re.RenderSky(skySphere);

            // The sun light is bound at slot 0 after the sky sphere and before the terrain.
            re.ActivateLight(sunLight, 0);

            // draw world
            re.SetActiveShader(terrain.meshes[0].ShaderProgram);
            // The uniforms are set once on the shader shared by all terrain parts. The sky texture
            // choice also goes to the uniform named ucSkyColor.
            terrain.meshes[0].ShaderProgram.SetFloatUniform(locationCameraFarUniform, cameraFarDistance);
            terrain.meshes[0].ShaderProgram.SetFloatUniform(fogColorLocation, skySphereTextureChoice);
            re.RenderModel(terrain);
        }

        public void DrawSky(Renderer re)
        {
            // Demo calls this before Draw, so the stars are drawn before the sky sphere.
            re.RenderSky(starSphereMesh);
        }

        public void DrawGui(Renderer re)
        {
            // The fade quad's alpha comes directly from the Fade track.
            re.SetDefaultUniformFloat(ShaderUniformName.ColorAlpha, blackAlpha);
            re.RenderGui(blackFade);
            
            // Title quad alpha is guiAlphaStart plus twice the page value: page 0 for the group
            // name and page 2 for the demo name.
            re.SetDefaultUniformFloat(ShaderUniformName.ColorAlpha, guiAlphaStart + SyncSystem.DivideToPages(1.0f, 0, textAlpha) * 2.0f);
            re.RenderGui(groupName);
            re.SetDefaultUniformFloat(ShaderUniformName.ColorAlpha, guiAlphaStart + SyncSystem.DivideToPages(1.0f, 2, textAlpha) * 2.0f);
            re.RenderGui(demoName);

            float firstPageAlpha = SyncSystem.DivideToPages(1.0f, 1, textAlpha);
            // Particles are drawn only while their page value lies in (0, 1], the same page that
            // drives their emitter in Update.
            if (firstPageAlpha > 0.0f && firstPageAlpha <= 1.0f)
                re.RenderParticles(groupNameParticles, groupEmitter);

            float secondPageAlpha = SyncSystem.DivideToPages(1.0f, 3, textAlpha);
            if (secondPageAlpha > 0.0f && secondPageAlpha <= 1.0f)
                re.RenderParticles(demoNameParticles, demoNameEmitter);
        }
    }
}
