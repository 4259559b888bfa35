/*
 * Builds an OpenGL program from a vertex and a fragment shader source file by compiling each,
 * attaching both and linking, then looks up uniform locations in it by name. A shader that fails
 * to compile is logged as a critical error with its info log, and its handle is still attached.
 */
using System.IO;
using OpenTK.Graphics.OpenGL;

namespace MuffinSpace
{
    public class ShaderProgram
    {
        public int programHandle;

        public ShaderProgram(string vertexFile, string fragmentFile)
        {
            programHandle = GL.CreateProgram();
            GL.AttachShader(programHandle, Compile(ShaderType.VertexShader, vertexFile));
            GL.AttachShader(programHandle, Compile(ShaderType.FragmentShader, fragmentFile));
            GL.LinkProgram(programHandle);
        }

        private static int Compile(ShaderType type, string file)
        {
            int shader = GL.CreateShader(type);
            GL.ShaderSource(shader, File.ReadAllText(AssetManager.GetDataPath(file)));
            GL.CompileShader(shader);
            int status;
            GL.GetShader(shader, ShaderParameter.CompileStatus, out status);
            if (status == 0)
            {
                Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Shader " + file + " did not compile: " + GL.GetShaderInfoLog(shader));
            }
            return shader;
        }

        public int GetUniformLocation(ShaderUniformName name)
        {
            return GL.GetUniformLocation(programHandle, "u" + name);
        }

        public int GetCustomUniformLocation(string name)
        {
            return GL.GetUniformLocation(programHandle, name);
        }

        public void SetFloatUniform(int location, float value)
        {
            // GL.Uniform1 writes to the program currently bound with GL.UseProgram, so that
            // program must be bound before this call.
            GL.Uniform1(location, value);
        }
    }
}
