/*
 * An ordered mesh list that Renderer.RenderModel draws one mesh at a time.
 */
using System.Collections.Generic;

namespace MuffinSpace
{
    public class Model
    {
        public List<DrawableMesh> meshes = new List<DrawableMesh>();

        public void AddMesh(DrawableMesh mesh)
        {
            meshes.Add(mesh);
        }
    }
}
