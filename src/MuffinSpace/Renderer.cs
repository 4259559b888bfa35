/*
 * A singleton that draws meshes with shared camera, light and uniform state. Engine installs the
 * sync system, and SyncCameraFrame moves the demo camera along its keyframes and rebuilds its
 * matrices. The Render methods pick a detail level and matrices, then Draw binds the shader,
 * uniforms and diffuse texture. Sky and GUI draws switch depth writing or depth testing off around
 * the same Draw and set it back on afterwards.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace MuffinSpace
{
    public class Renderer
    {
        private static Renderer singleton;

        private CameraComponent demoCamera = new CameraComponent();
        private CameraComponent editorCamera = new CameraComponent();
        /// <summary>
        /// Stays 16:9 until ResizeScreen reports the real window size; for example, 1280 x 720
        /// gives 1.777.
        /// </summary>
        private float aspectRatio = 16.0f / 9.0f;
        private List<PosAndDir> cameraFrames = new List<PosAndDir>();
        private SyncSystem syncSystem;
        private Light activeLight;
        /// <summary>
        /// Floats sent to every shader on every draw, keyed by uniform name.
        /// </summary>
        private Dictionary<ShaderUniformName, float> defaultFloats = new Dictionary<ShaderUniformName, float>();

        public static Renderer GetSingleton()
        {
            if (singleton == null)
            {
                singleton = new Renderer();
            }
            return singleton;
        }

        public CameraComponent GetDemoCamera()
        {
            return demoCamera;
        }

        public CameraComponent GetEditorCamera()
        {
            return editorCamera;
        }

        public void ResizeScreen(int width, int height)
        {
            GL.Viewport(0, 0, width, height);
            aspectRatio = (float)width / height;
        }

        public float GetAspectRatio()
        {
            return aspectRatio;
        }

        public void SetSyncSystem(SyncSystem sync)
        {
            syncSystem = sync;
        }

        public void SetCameraFrames(List<PosAndDir> frames)
        {
            cameraFrames = frames;
        }

        public void SyncCameraFrame(Func<Vector3, float> heightAt, float elevation)
        {
            // A fractional frame blends neighbours: frame 2.25 draws 25% of the way from keyframe
            // 2 to 3. Negative frames clamp to 0.
            float frame = Math.Max(0.0f, syncSystem.GetCameraFrame());
            // Past the end both ends are the last keyframe, so the camera holds there;
            // cameraFrames must hold at least one entry.
            int index = Math.Min((int)frame, cameraFrames.Count - 1);
            PosAndDir from = cameraFrames[index];
            PosAndDir to = cameraFrames[Math.Min(index + 1, cameraFrames.Count - 1)];
            demoCamera.Position = Vector3.Lerp(from.position, to.position, frame - index);
            demoCamera.Direction = Vector3.Lerp(from.direction, to.direction, frame - index);
            // Height comes from the terrain callback at the blended position and replaces the
            // interpolated Y.
            demoCamera.Position.Y = heightAt(demoCamera.Position) + elevation;
            // Rebuilt on each call so RenderObject sees the new view.
            demoCamera.CreateMatrices();
        }

        public void SetActiveShader(ShaderProgram program)
        {
            GL.UseProgram(program.programHandle);
        }

        public void ActivateLight(Light light, int index)
        {
            activeLight = light;
        }

        public void SetDefaultUniformFloat(ShaderUniformName name, float value)
        {
            defaultFloats[name] = value;
        }

        // The finest level of detail up close, a coarser one for each further part of Far.
        public void RenderObject(DrawableMesh mesh)
        {
            float distance = (mesh.Transform.Translation.Xyz - demoCamera.Position).Length;
            // Distance is split into Lods.Count equal bands of Far; for example, Far 1000 with 3
            // levels puts a distance of 400 in band 1, and anything past Far uses the coarsest
            // level.
            int lod = Math.Min(mesh.Lods.Count - 1, (int)(distance / demoCamera.Far * mesh.Lods.Count));
            Draw(mesh, mesh.Lods[lod], demoCamera.ViewMatrix, demoCamera.ProjectionMatrix);
        }

        public void RenderModel(Model model)
        {
            foreach (DrawableMesh mesh in model.meshes)
            {
                RenderObject(mesh);
            }
        }

        public void RenderSky(DrawableMesh mesh)
        {
            // The sky still depth-tests but writes no depth, so everything drawn later covers it.
            GL.DepthMask(false);
            RenderObject(mesh);
            GL.DepthMask(true);
        }

        public void RenderGui(DrawableMesh mesh)
        {
            GL.Disable(EnableCap.DepthTest);
            // Ignores the camera: an identity view and an orthographic box spanning
            // -aspect..aspect in x and -1..1 in y, drawn without depth testing and always at
            // Lods[0].
            Draw(mesh, mesh.Lods[0], Matrix4.Identity, Matrix4.CreateOrthographicOffCenter(-aspectRatio, aspectRatio, -1.0f, 1.0f, -1.0f, 1.0f));
            GL.Enable(EnableCap.DepthTest);
        }

        public void RenderParticles(DrawableMesh mesh, ParticleEmitter emitter)
        {
            // Binds the mesh's program first so the emitter's uniforms land in it; the emitter's
            // shader must be that same program. Particles then draw through RenderGui's
            // orthographic path.
            SetActiveShader(mesh.ShaderProgram);
            emitter.SetUniforms();
            RenderGui(mesh);
        }

        private void Draw(DrawableMesh mesh, MeshData data, Matrix4 view, Matrix4 projection)
        {
            ShaderProgram shader = mesh.ShaderProgram;
            SetActiveShader(shader);
            Matrix4 world = mesh.Transform.GetWorldMatrix();
            // World, view and projection are sent separately for the shader to combine.
            GL.UniformMatrix4(shader.GetUniformLocation(ShaderUniformName.WorldMatrix), false, ref world);
            GL.UniformMatrix4(shader.GetUniformLocation(ShaderUniformName.ViewMatrix), false, ref view);
            GL.UniformMatrix4(shader.GetUniformLocation(ShaderUniformName.ProjectionMatrix), false, ref projection);
            // Light uniforms are sent only once ActivateLight has set a light.
            if (activeLight != null)
            {
                GL.Uniform3(shader.GetUniformLocation(ShaderUniformName.LightDirection), activeLight.Direction);
                GL.Uniform3(shader.GetUniformLocation(ShaderUniformName.LightColor), activeLight.Color);
                GL.Uniform1(shader.GetUniformLocation(ShaderUniformName.LightAmbient), activeLight.Ambient);
                GL.Uniform1(shader.GetUniformLocation(ShaderUniformName.LightIntensity), activeLight.Intensity);
            }
            foreach (KeyValuePair<ShaderUniformName, float> uniform in defaultFloats)
            {
                GL.Uniform1(shader.GetUniformLocation(uniform.Key), uniform.Value);
            }
            TextureMap texture;
            // Only a diffuse map is bound, always to unit 0; mesh.Material must not be null.
            if (mesh.Material.textureMaps.TryGetValue(ShaderUniformName.DiffuseTexture, out texture))
            {
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.BindTexture(TextureTarget.Texture2D, texture.textureGL);
                GL.Uniform1(shader.GetUniformLocation(ShaderUniformName.DiffuseTexture), 0);
            }
            data.Draw();
        }
    }
}
