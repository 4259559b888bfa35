/*
 * Binds mesh detail levels to a material, shader and transform for the renderer. The position
 * becomes the transform's translation with w set to 1. The Lods list is kept by reference, and
 * Renderer.RenderObject picks one entry by camera distance.
 */
using System.Collections.Generic;
using OpenTK;

namespace MuffinSpace
{
    public class DrawableMesh
    {
        public TransformComponent Transform = new TransformComponent();
        public ShaderProgram ShaderProgram;
        public Material Material;
        // Finest first.
        public List<MeshData> Lods;

        public DrawableMesh(List<MeshData> lods, Material material, ShaderProgram shader, Vector3 position)
        {
            Lods = lods;
            Material = material;
            ShaderProgram = shader;
            Transform.Translation = new Vector4(position, 1.0f);
        }
    }
}
