/*
 * Resolves data files and builds shader programs and meshes. A static data directory, set by
 * CheckAndSetDataDir, is the root for every GetDataPath call, and the audio, material and mesh
 * loaders resolve their files through it. Shader programs are cached per manager by name. Meshes
 * get their GPU buffers on demand and a material from the MaterialManager singleton.
 */
using System.Collections.Generic;
using System.IO;
using OpenTK;

namespace MuffinSpace
{
    public class AssetManager
    {
        /// <summary>
        /// Shared by all instances; null until CheckAndSetDataDir succeeds.
        /// </summary>
        private static string dataDir;
        private Dictionary<string, ShaderProgram> shaders = new Dictionary<string, ShaderProgram>();

        /// <summary>
        /// Returns false and keeps the previous directory when the given one does not exist.
        /// </summary>
        public static bool CheckAndSetDataDir(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return false;
            }
            dataDir = dir;
            return true;
        }

        /// <summary>
        /// Throws FileNotFoundException rather than returning a path that cannot be opened.
        /// </summary>
        public static string GetDataPath(string file)
        {
            string path = Path.Combine(dataDir, file);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Missing file " + path);
            }
            return path;
        }

        public ShaderProgram GetShaderProgram(string name)
        {
            ShaderProgram program;
            if (!shaders.TryGetValue(name, out program))
            {
                program = new ShaderProgram("shaders/" + name + ".vs", "shaders/" + name + ".fs");
                shaders[name] = program;
            }
            return program;
        }

        public DrawableMesh CreateMesh(string name, MeshData data, string materialName, ShaderProgram shader, Vector3 position)
        {
            return CreateMesh(name, new List<MeshData>() { data }, materialName, shader, position);
        }

        public DrawableMesh CreateMesh(string name, List<MeshData> lods, string materialName, ShaderProgram shader, Vector3 position)
        {
            foreach (MeshData lod in lods)
            {
                // A VAO of 0 marks data not yet uploaded, so MeshData shared between meshes is
                // uploaded only once.
                if (lod.VAO == 0)
                {
                    lod.GenerateBufferHandles();
                }
            }
            Material material = MaterialManager.GetSingleton().GetMaterialByName(materialName);
            return new DrawableMesh(lods, material, shader, position);
        }

        public DrawableMesh GetMesh(string name, string objFile, string materialName, ShaderProgram shader, Vector3 position)
        {
            return CreateMesh(name, MeshDataGenerator.CreateFromFile(objFile, true, true, true, false), materialName, shader, position);
        }
    }
}
