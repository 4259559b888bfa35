/*
 * Runs a desert demo on the engine: loads settings and three scenes from tunable values, plays
 * music, then updates and draws the scenes each frame. OnLoad has to come first. It checks the
 * data directory, reloads tunables, builds the settings, loads the engine and then Load, and calls
 * Start only if all of that succeeded. A missing directory or an exception from either load logs a
 * critical error and returns false. During Load, the desert scene's terrain heights are used to
 * set the heights of objects in the other two scenes.
 */
using System;
using System.Text;
using MuffinSpace;
using OpenTK;

namespace DesertDemo
{
    public class Demo
    {
        private DesertScene terrainScene;
        private DuctScene ductScene;
        private CityScene cityScene;

        private Engine engine;

        private Audio music;

        /// <summary>
        /// Filled by LoadDemoSettings during OnLoad; Load, Start and Stop read it, so they depend
        /// on OnLoad having run first.
        /// </summary>
        DemoSettings settings;

        public Demo()
        {
            engine = new Engine();
        }

        public bool OnLoad()
        {
            if (AssetManager.CheckAndSetDataDir("data"))
            {
                TunableManager tunableManager = engine.GetTunableManager();
                tunableManager.ReloadValues();

                // Settings must exist before Load, which reads SyncEnabled, SyncFilePrefix and
                // Resolution from them.
                LoadDemoSettings(tunableManager);

                try
                {
                    engine.OnLoad();
                }
                catch (Exception e)
                {
                    Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Caught exception when loading Engine: " + e.Message);
                    return false;
                }

                try
                {
                    Load();
                }
                catch (Exception e)
                {
                    Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Caught exception when loading Demo: " + e.Message);
                    return false;
                }
            }
            else
            {
                Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Did not find data directory, cannot load Demo");
                return false;
            }

            // Reached only after both loads succeed, so music never starts on a failed load.
            Start();

            return true;
        }

        public void OnResize(int width, int height)
        {
            engine.OnResize(width, height);
        }

        public void Load()
        {
            AssetManager assetManager = engine.GetAssetManager();
            TunableManager tunableManager = engine.GetTunableManager();
            SyncSystem sync = engine.GetSyncSystem();
            AudioSystem audioSystem = engine.GetAudioSystem();
            Renderer renderer = engine.GetRenderer();

            tunableManager.ReloadValues();

            // With sync enabled the sync system starts from track files under the configured
            // prefix; otherwise it runs manually at the advance rate set a few lines below.
            if (settings.SyncEnabled)
            {
                sync.Start(settings.SyncFilePrefix);
            }
            else
            {
                sync.StartManual();
            }

            renderer.ResizeScreen((int)settings.Resolution.X, (int)settings.Resolution.Y);
            
            Logger.LogInfo("Loading demo audio");
            string audioFile = tunableManager.GetString("audio.filename");
            music = audioSystem.LoadAudioFile(audioFile);

            // Tempo, song length and rows per beat come from the audio tunables and are handed to
            // the sync system.
            sync.SetAudioProperties(tunableManager.GetInt("audio.bpm"), tunableManager.GetFloat("audio.length_seconds"), tunableManager.GetInt("audio.rows_per_beat"));
            sync.SetManualSceneAdvanceRate(tunableManager.GetFloat("sync.manual_scene_advance_speed"));

            terrainScene =  new DesertScene();
            ductScene = new DuctScene();
            cityScene = new CityScene();

            // Only the desert scene reports success through a return value. The error check below
            // combines that flag with the logger's program error state, and any problem throws,
            // which OnLoad turns into a false result.
            bool terrain = terrainScene.Load(assetManager, tunableManager, sync, GetDemoSettings());
            ductScene.Load(assetManager, tunableManager);
            cityScene.Load(assetManager, tunableManager, sync);

            if (Logger.ProgramErrorState != Logger.ErrorState.ENGINE_RUNNING || !terrain)
            {
                throw new ApplicationException("Error in loading demo");
            }

            // The height offsets are added after the terrain lookup.
            float duct_y_adjust = tunableManager.GetFloat("duct.gate_adjust_y");
            float city_y_adjust = tunableManager.GetFloat("city.cube_adjust_y");

            // Must run after all three scenes are loaded, because it needs both the terrain meshes
            // and the gate and cube positions. Example: terrain height 12 under the gate and
            // gate_adjust_y 0.5 put the gate at Y 12.5, and the cube is placed the same way.
            ductScene.SetGatePositionY(terrainScene.GetTerrainHeight(ductScene.GetGatePosition()) + duct_y_adjust);
            cityScene.SetCubePositionY(terrainScene.GetTerrainHeight(cityScene.GetCubePosition()) + city_y_adjust);

            sync.PrintEditorRowAmount();
        }

        public void Start()
        {
            if (settings.AudioEnabled)
            {
                AudioSystem audioSystem = engine.GetAudioSystem();

                audioSystem.PlayAudio(music);
            }
        }

        public void Stop()
        {
            if (settings.AudioEnabled)
            {
                AudioSystem audioSystem = engine.GetAudioSystem();
                audioSystem.StopAudio(music);
            }
        }

        public EngineState OnUpdateFrame()
        {
            EngineState state = engine.OnUpdateFrame();

            // Losing focus or exiting stops the music and runs engine cleanup. The state is still
            // returned so the caller can react to it.
            if (state == EngineState.ENGINE_LOSING_FOCUS || state == EngineState.ENGINE_EXIT)
            {
                Stop();
                OnCleanupAndExit();
            }

            SyncSystem syncer = engine.GetSyncSystem();

            // Scenes read their per-frame values from the shared sync system; the desert scene
            // also moves the demo camera here.
            terrainScene.Update(syncer);
            ductScene.Update(syncer);
            cityScene.Update(syncer);

            return state;
        }

        public void OnRenderFrame()
        {
            // Drawing order is stars, then the sky sphere and terrain, then the duct and city
            // objects. The GUI fade and titles go last so they lie over the 3D scene.
            engine.StartFrame();

            Renderer renderer = engine.GetRenderer();
            terrainScene.DrawSky(renderer);
            terrainScene.Draw(renderer);
            ductScene.Draw(renderer);
            cityScene.Draw(renderer);
            terrainScene.DrawGui(renderer);

            engine.EndFrame();
        }

        public void OnCleanupAndExit()
        {
            engine.OnCleanupAndExit();
        }

        /// <summary>
        /// Reads every setting from the demosettings tunables, except the sync file prefix, which
        /// comes from the sync group.
        /// </summary>
        private void LoadDemoSettings(TunableManager tm)
        {
            settings = new DemoSettings()
            {
                AudioEnabled = tm.GetBool("demosettings.audio_enabled"),
                SyncEnabled = tm.GetBool("demosettings.sync_enabled"),
                LightServer = tm.GetBool("demosettings.light_server_enabled"),
                Resolution = tm.GetVec2("demosettings.resolution"),
                Fullscreen = tm.GetBool("demosettings.fullscreen"),
                UpdatesPerSecond = tm.GetInt("demosettings.updates_per_second"),
                WindowTitle = tm.GetString("demosettings.window_title"),
                SyncFilePrefix = tm.GetString("sync.track_file_prefix")
            };
        }

        public DemoSettings GetDemoSettings()
        {
            return settings;
        }
    }
}
