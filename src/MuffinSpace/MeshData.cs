/*
 * Holds one mesh's vertex data on the CPU side, plus its GPU upload and draw.
 * GenerateBufferHandles must run once, with a GL context, before Draw; a VAO of 0 means it has not
 * run yet. Draw uses the index list when there is one and otherwise draws the positions in order.
 */
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace MuffinSpace
{
    public class MeshData
    {
        public List<Vector3> positions = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        public List<Vector2> texCoords = new List<Vector2>();
        public List<Vector3> colors = new List<Vector3>();
        public List<int> indices;
        public bool hasTexCoordData;
        public bool hasNormalData;
        public PrimitiveType drawType = PrimitiveType.Triangles;
        public int VAO;

        // Attribute locations: 0 position, 1 normal, 2 texcoord, 3 colour.
        public void GenerateBufferHandles()
        {
            VAO = GL.GenVertexArray();
            GL.BindVertexArray(VAO);
            // Positions are always uploaded; normals and texcoords only when flagged, and colours
            // only when present.
            Upload(0, 3, positions.SelectMany(v => new[] { v.X, v.Y, v.Z }));
            if (hasNormalData)
            {
                Upload(1, 3, normals.SelectMany(v => new[] { v.X, v.Y, v.Z }));
            }
            if (hasTexCoordData)
            {
                Upload(2, 2, texCoords.SelectMany(v => new[] { v.X, v.Y }));
            }
            if (colors.Count > 0)
            {
                Upload(3, 3, colors.SelectMany(v => new[] { v.X, v.Y, v.Z }));
            }
            if (indices != null)
            {
                // The element buffer binding is stored in the VAO, so it must be bound while the
                // VAO still is.
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, GL.GenBuffer());
                GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Count * sizeof(int), indices.ToArray(), BufferUsageHint.StaticDraw);
            }
        }

        private static void Upload(int location, int size, IEnumerable<float> values)
        {
            // Vectors are flattened into tightly packed floats, so the stride is 0; for example,
            // two positions give six floats.
            float[] data = values.ToArray();
            GL.BindBuffer(BufferTarget.ArrayBuffer, GL.GenBuffer());
            GL.BufferData(BufferTarget.ArrayBuffer, data.Length * sizeof(float), data, BufferUsageHint.StaticDraw);
            // The pointer refers to the array buffer bound just above and is recorded in the
            // current VAO.
            GL.VertexAttribPointer(location, size, VertexAttribPointerType.Float, false, 0, 0);
            GL.EnableVertexAttribArray(location);
        }

        public void Draw()
        {
            GL.BindVertexArray(VAO);
            if (indices != null)
            {
                GL.DrawElements(drawType, indices.Count, DrawElementsType.UnsignedInt, 0);
            }
            else
            {
                GL.DrawArrays(drawType, 0, positions.Count);
            }
        }
    }
}
