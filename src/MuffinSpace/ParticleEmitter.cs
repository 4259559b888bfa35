/*
 * Feeds a particle shader the parameters that animate a static point mesh on the GPU. The
 * constructor gives each point its random number before the mesh is uploaded, and Update stores
 * the current emitter time. SetUniforms writes all parameters into the currently bound program, so
 * the particle shader must be active first, as Renderer.RenderParticles ensures.
 */
using System;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace MuffinSpace
{
    // The particle shader moves the points; each one's random number is its texcoord's x.
    public class ParticleEmitter
    {
        private static Random random = new Random();

        public float LifeTime;
        private Vector3 direction;
        private float randomness;
        private float spawnWindow;
        private float acceleration;
        private bool spawnOnce;
        private Vector3 endPosition;
        private float time;
        private ShaderProgram particleShader;

        public ParticleEmitter(ref MeshData points, Vector3 particleDirection, float particleRandomness, float particleSpawnWindow, float lifeTime, float particleAcceleration, bool particleSpawnOnce, Vector3 particleEndPosition, ShaderProgram shader)
        {
            // Replaces any existing texcoords with one per position, y 0, and sets the flag so
            // GenerateBufferHandles uploads them at location 2; buffers made earlier do not get
            // them.
            points.texCoords = points.positions.Select(p => new Vector2((float)random.NextDouble(), 0.0f)).ToList();
            points.hasTexCoordData = true;
            direction = particleDirection;
            randomness = particleRandomness;
            spawnWindow = particleSpawnWindow;
            LifeTime = lifeTime;
            acceleration = particleAcceleration;
            spawnOnce = particleSpawnOnce;
            endPosition = particleEndPosition;
            particleShader = shader;
        }

        public void Update(float emitterTime)
        {
            // Only stores the time; nothing reaches the GPU until SetUniforms.
            time = emitterTime;
        }

        public void SetUniforms()
        {
            GL.Uniform1(particleShader.GetCustomUniformLocation("ucTime"), time);
            GL.Uniform3(particleShader.GetCustomUniformLocation("ucDirection"), direction);
            GL.Uniform1(particleShader.GetCustomUniformLocation("ucRandomness"), randomness);
            GL.Uniform1(particleShader.GetCustomUniformLocation("ucSpawnWindow"), spawnWindow);
            GL.Uniform1(particleShader.GetCustomUniformLocation("ucLifeTime"), LifeTime);
            GL.Uniform1(particleShader.GetCustomUniformLocation("ucAcceleration"), acceleration);
            // The bool goes over as a float, 1 or 0.
            GL.Uniform1(particleShader.GetCustomUniformLocation("ucSpawnOnce"), spawnOnce ? 1.0f : 0.0f);
            GL.Uniform3(particleShader.GetCustomUniformLocation("ucEndPosition"), endPosition);
        }
    }
}
