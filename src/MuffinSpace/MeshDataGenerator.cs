/*
 * Builds MeshData from OBJ files, images and procedural shapes. Most builders fill CPU-side lists
 * only; CreateFromFile and CreateCubeMesh can upload at once, and otherwise
 * AssetManager.CreateMesh uploads when it finds a VAO of 0. OBJ and shape meshes are expanded
 * triangle lists without indices. The sky sphere uses AddGridIndices, and the star and image
 * meshes are point clouds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace MuffinSpace
{
    public static class MeshDataGenerator
    {
        /// <summary>
        /// Shared by the star sphere builder for random directions.
        /// </summary>
        private static Random random = new Random();

        // Wavefront OBJ: v, vt, vn and f lines; polygons are fanned into triangles.
        public static MeshData CreateFromFile(string path, bool useTexCoords, bool useNormals, bool computeNormals, bool generateBuffers)
        {
            var vertices = new List<Vector3>();
            var texCoords = new List<Vector2>();
            var normals = new List<Vector3>();
            var mesh = new MeshData();
            foreach (string line in File.ReadAllLines(AssetManager.GetDataPath(path)))
            {
                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                // Numbers are parsed only for keywords starting with v; keywords the switch does
                // not list are ignored.
                float[] numbers = parts[0].StartsWith("v") ? parts.Skip(1).Select(TunableManager.ParseFloat).ToArray() : null;
                switch (parts[0])
                {
                    case "v":
                        vertices.Add(new Vector3(numbers[0], numbers[1], numbers[2]));
                        break;
                    case "vt":
                        texCoords.Add(new Vector2(numbers[0], numbers[1]));
                        break;
                    case "vn":
                        normals.Add(new Vector3(numbers[0], numbers[1], numbers[2]));
                        break;
                    case "f":
                        // Fans the polygon from its first corner: f 1 2 3 4 gives triangles
                        // (1,2,3) and (1,3,4).
                        for (int i = 2; i + 1 < parts.Length; i++)
                        {
                            foreach (string corner in new[] { parts[1], parts[i], parts[i + 1] })
                            {
                                // A corner is pos, pos/tex, pos/tex/norm or pos//norm; OBJ indices
                                // are 1-based, hence the - 1.
                                string[] index = corner.Split('/');
                                mesh.positions.Add(vertices[int.Parse(index[0]) - 1]);
                                // An empty middle field, as in 3//5, means no texcoord for that
                                // corner.
                                if (useTexCoords && index.Length > 1 && index[1] != "")
                                {
                                    mesh.texCoords.Add(texCoords[int.Parse(index[1]) - 1]);
                                }
                                if (useNormals && index.Length > 2)
                                {
                                    mesh.normals.Add(normals[int.Parse(index[2]) - 1]);
                                }
                            }
                        }
                        break;
                }
            }
            mesh.hasTexCoordData = mesh.texCoords.Count > 0;
            mesh.hasNormalData = mesh.normals.Count > 0;
            // Flat normals: each triangle's three corners get cross(b - a, c - a), normalized,
            // which faces the side the corners wind counter-clockwise around.
            if (!mesh.hasNormalData && computeNormals)
            {
                for (int i = 0; i + 2 < mesh.positions.Count; i += 3)
                {
                    Vector3 normal = Vector3.Cross(mesh.positions[i + 1] - mesh.positions[i], mesh.positions[i + 2] - mesh.positions[i]).Normalized();
                    mesh.normals.AddRange(new[] { normal, normal, normal });
                }
                mesh.hasNormalData = true;
            }
            if (generateBuffers)
            {
                mesh.GenerateBufferHandles();
            }
            return mesh;
        }

        public static MeshData CreateCubeMesh(Vector3 size)
        {
            return CreateCubeMesh(size, true, true, true);
        }

        // A box of the given size centred on the origin.
        public static MeshData CreateCubeMesh(Vector3 size, bool normals, bool texCoords, bool generateBuffers)
        {
            // Normals and texcoords are always filled; the flags only decide whether
            // GenerateBufferHandles uploads them.
            var mesh = new MeshData() { hasNormalData = normals, hasTexCoordData = texCoords };
            // For each axis and sign, the face normal is that signed axis, side is the next axis
            // and up is normal x side, so AddQuad's cross(side, up) equals the normal; for
            // example, -X gives side Y and up -Z, and cross(Y, -Z) = -X.
            Vector3[] axes = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
            for (int axis = 0; axis < 3; axis++)
            {
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    Vector3 normal = axes[axis] * sign;
                    Vector3 side = axes[(axis + 1) % 3];
                    // The face centre sits half a unit along the normal; AddQuad then scales the
                    // unit cube by size per component.
                    AddQuad(mesh, normal * 0.5f, side, Vector3.Cross(normal, side), size);
                }
            }
            if (generateBuffers)
            {
                mesh.GenerateBufferHandles();
            }
            return mesh;
        }

        public static MeshData CreateQuadMesh()
        {
            return CreateQuadMesh(true, true);
        }

        // A 1 x 1 quad in the XY plane centred on the origin.
        public static MeshData CreateQuadMesh(bool normals, bool texCoords)
        {
            var mesh = new MeshData() { hasNormalData = normals, hasTexCoordData = texCoords };
            AddQuad(mesh, Vector3.Zero, Vector3.UnitX, Vector3.UnitY, Vector3.One);
            return mesh;
        }

        private static void AddQuad(MeshData mesh, Vector3 center, Vector3 right, Vector3 up, Vector3 size)
        {
            // Two triangles, (0,0)-(1,0)-(1,1) and (0,0)-(1,1)-(0,1), wind counter-clockwise seen
            // from the side cross(right, up) points to; each corner doubles as the texcoord.
            Vector2[] corners = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 1) };
            foreach (Vector2 corner in corners)
            {
                // Corner (1,1) of the XY quad gives (0.5, 0.5, 0) before the per-component scale
                // by size.
                mesh.positions.Add((center + right * (corner.X - 0.5f) + up * (corner.Y - 0.5f)) * size);
                mesh.normals.Add(Vector3.Cross(right, up));
                mesh.texCoords.Add(corner);
            }
        }

        // A unit sphere; texcoord u goes around it and v from 0 at the bottom to 1 at the top.
        public static MeshData CreateSkySphere(int sections)
        {
            var mesh = new MeshData() { hasTexCoordData = true };
            // There are sections + 1 rings and segments each, so the seam column is duplicated
            // with u 0 and u 1; for example, sections 2 gives 9 vertices and 24 indices.
            for (int ring = 0; ring <= sections; ring++)
            {
                float v = (float)ring / sections;
                // Latitude runs from -pi/2 at ring 0 (bottom, y -1) to pi/2 at the last ring (top,
                // y 1).
                double latitude = Math.PI * (v - 0.5);
                for (int segment = 0; segment <= sections; segment++)
                {
                    float u = (float)segment / sections;
                    double longitude = 2.0 * Math.PI * u;
                    mesh.positions.Add(new Vector3((float)(Math.Cos(latitude) * Math.Cos(longitude)), (float)Math.Sin(latitude), (float)(Math.Cos(latitude) * Math.Sin(longitude))));
                    mesh.texCoords.Add(new Vector2(u, v));
                }
            }
            AddGridIndices(mesh, sections + 1, sections + 1);
            return mesh;
        }

        public static MeshData CreateStarSphere(float radius, int count)
        {
            var mesh = new MeshData() { drawType = PrimitiveType.Points };
            for (int i = 0; i < count; i++)
            {
                // Picks a random point in a unit cube around the origin and pushes it out to the
                // sphere of the given radius.
                var direction = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f);
                mesh.positions.Add(direction.Normalized() * radius);
            }
            return mesh;
        }

        // A point for each pixel of alphaImage that is not black, in a 1 x 1 square.
        public static MeshData CreatePointMeshFromFile(string image, string alphaImage)
        {
            var mesh = new MeshData() { drawType = PrimitiveType.Points };
            using (var colors = new Bitmap(AssetManager.GetDataPath(image)))
            using (var alpha = new Bitmap(AssetManager.GetDataPath(alphaImage)))
            {
                for (int y = 0; y < alpha.Height; y++)
                {
                    for (int x = 0; x < alpha.Width; x++)
                    {
                        // Any non-black alpha pixel gets a point; the colour image is read at the
                        // same pixel, so it must be at least as large.
                        if (alpha.GetPixel(x, y).GetBrightness() > 0.0f)
                        {
                            // Pixel centres map into -0.5..0.5 with y flipped, because image rows
                            // go downward; for example, pixel (0, 0) of a 4 x 2 image lands at
                            // (-0.375, 0.25).
                            mesh.positions.Add(new Vector3((x + 0.5f) / alpha.Width - 0.5f, 0.5f - (y + 0.5f) / alpha.Height, 0.0f));
                            Color color = colors.GetPixel(x, y);
                            // Colour bytes 0..255 scale to 0..1.
                            mesh.colors.Add(new Vector3(color.R, color.G, color.B) / 255.0f);
                        }
                    }
                }
            }
            return mesh;
        }

        // Two triangles for each cell of a width x height grid of vertices laid row by row.
        public static void AddGridIndices(MeshData mesh, int width, int height)
        {
            // Replaces any earlier index list.
            mesh.indices = new List<int>();
            for (int y = 0; y + 1 < height; y++)
            {
                for (int x = 0; x + 1 < width; x++)
                {
                    int corner = x + y * width;
                    // Cell corner c gives triangles (c, c + width, c + 1) and (c + 1, c + width, c
                    // + width + 1); for example, width 3 and cell (0, 0) give 0, 3, 1, 1, 3, 4.
                    mesh.indices.AddRange(new[] { corner, corner + width, corner + 1, corner + 1, corner + width, corner + width + 1 });
                }
            }
        }
    }
}
