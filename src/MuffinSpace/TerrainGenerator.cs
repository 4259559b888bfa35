/*
 * Turns an image's brightness into a height grid, cuts the grid into square parts, and builds each
 * part into a triangle grid mesh. Each mesh can get normals, height-based texture coordinates and
 * coarser levels of detail. Every mesh here lays out its vertices row by row at index x + y *
 * width. AddGridIndices, ComputeGridNormals and GenerateLod depend on that layout and on being
 * given the grid's true width and height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenTK;

namespace MuffinSpace
{
    public static class TerrainGenerator
    {
        // The image's brightness 0..1; when crop > 0, only its top-left crop x crop part.
        public static HeightMap CreateFromFile(string file, int crop)
        {
            using (var image = new Bitmap(AssetManager.GetDataPath(file)))
            {
                // A crop larger than the image makes GetPixel read outside it and throw.
                var map = crop > 0 ? new HeightMap(crop, crop) : new HeightMap(image.Width, image.Height);
                for (int y = 0; y < map.height; y++)
                {
                    for (int x = 0; x < map.width; x++)
                    {
                        // GetBrightness is the mean of the largest and smallest of R, G and B over
                        // 255, so gray 128 gives about 0.502.
                        map.values[x, y] = image.GetPixel(x, y).GetBrightness();
                    }
                }
                return map;
            }
        }

        // Parts of partSize x partSize, row by row with x first.
        public static List<HeightMap> ChopHeightMap(HeightMap map, int partSize)
        {
            var parts = new List<HeightMap>();
            // Samples past the last whole part are left out, and parts share no edge samples. A
            // width of 10 with parts of 4 gives parts over columns 0 to 3 and 4 to 7, and drops
            // columns 8 and 9.
            for (int partY = 0; partY + partSize <= map.height; partY += partSize)
            {
                for (int partX = 0; partX + partSize <= map.width; partX += partSize)
                {
                    var part = new HeightMap(partSize, partSize);
                    for (int y = 0; y < partSize; y++)
                    {
                        for (int x = 0; x < partSize; x++)
                        {
                            part.values[x, y] = map.values[partX + x, partY + y];
                        }
                    }
                    parts.Add(part);
                }
            }
            return parts;
        }

        // A vertex for each sample, row by row (index x + y * width), two triangles a cell.
        public static MeshData HeightMapToMesh(HeightMap map, Vector2 scale, float vertexMultiplier, bool computeNormals)
        {
            var mesh = new MeshData();
            for (int y = 0; y < map.height; y++)
            {
                for (int x = 0; x < map.width; x++)
                {
                    // Spacing is the scale over the sample count, so 4 samples with scale 80 and
                    // multiplier 1 sit at 0, 20, 40 and 60, never reaching 80. The height is the
                    // raw map value.
                    mesh.positions.Add(new Vector3(x * scale.X / map.width * vertexMultiplier, map.values[x, y], y * scale.Y / map.height * vertexMultiplier));
                }
            }
            MeshDataGenerator.AddGridIndices(mesh, map.width, map.height);
            if (computeNormals)
            {
                ComputeGridNormals(mesh, map.width, map.height);
            }
            return mesh;
        }

        public static void CreateHeightScaleTexCoords(ref MeshData mesh, float maxHeight)
        {
            mesh.texCoords = mesh.positions.Select(p => new Vector2(p.Y / maxHeight, 0.5f)).ToList();
            mesh.hasTexCoordData = true;
        }

        // The grid of every step-th vertex of a width x height grid mesh.
        public static MeshData GenerateLod(MeshData mesh, int width, int height, int step)
        {
            var lod = new MeshData();
            int lodHeight = 0;
            // Only samples at multiples of step are kept: width 4 with step 2 keeps columns 0 and
            // 2. The last column stays only when width - 1 is a multiple of step.
            for (int y = 0; y < height; y += step)
            {
                for (int x = 0; x < width; x += step)
                {
                    lod.positions.Add(mesh.positions[x + y * width]);
                }
                lodHeight++;
            }
            // Every row added the same number of positions, so the count over the row count is the
            // row width.
            int lodWidth = lod.positions.Count / lodHeight;
            MeshDataGenerator.AddGridIndices(lod, lodWidth, lodHeight);
            ComputeGridNormals(lod, lodWidth, lodHeight);
            return lod;
        }

        private static void ComputeGridNormals(MeshData mesh, int width, int height)
        {
            mesh.normals = new List<Vector3>();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each axis is the difference between the neighbours on either side, one-sided
                    // at the grid's edges. On flat ground alongZ points along +Z and alongX along
                    // +X, and Z cross X is +Y, so the normal points up.
                    Vector3 alongX = mesh.positions[Math.Min(x + 1, width - 1) + y * width] - mesh.positions[Math.Max(x - 1, 0) + y * width];
                    Vector3 alongZ = mesh.positions[x + Math.Min(y + 1, height - 1) * width] - mesh.positions[x + Math.Max(y - 1, 0) * width];
                    mesh.normals.Add(Vector3.Cross(alongZ, alongX).Normalized());
                }
            }
            mesh.hasNormalData = true;
        }
    }
}
