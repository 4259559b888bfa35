/*
 * Keeps the process-wide material table and a cache of solid colour textures. LoadMaterials
 * rebuilds the table from an .mtl-style file and creates a diffuse texture for each map_Kd entry.
 * Looking up a missing material by name returns null and sets a critical error state.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace MuffinSpace
{
    public class MaterialManager
    {
        private static MaterialManager singleton;
        private Dictionary<string, Material> materials = new Dictionary<string, Material>();
        private Dictionary<string, TextureMap> colorTextures = new Dictionary<string, TextureMap>();

        public static MaterialManager GetSingleton()
        {
            if (singleton == null)
            {
                singleton = new MaterialManager();
            }
            return singleton;
        }

        // "newmtl NAME" and "map_Kd FILE" lines. Drops what a load in another GL context made.
        public void LoadMaterials(string file)
        {
            materials.Clear();
            colorTextures.Clear();
            Material material = null;
            foreach (string line in File.ReadAllLines(AssetManager.GetDataPath(file)))
            {
                // Splits at the first space only, so names and file paths may contain spaces; a
                // blank line gives an empty keyword, and it and all other keywords are ignored.
                string[] parts = line.Trim().Split(new[] { ' ' }, 2);
                if (parts[0] == "newmtl")
                {
                    material = new Material(parts[1]);
                    AddNewMaterial(material);
                }
                else if (parts[0] == "map_Kd")
                {
                    using (var image = new Bitmap(AssetManager.GetDataPath(parts[1])))
                    {
                        // Attaches to the latest newmtl material; the bitmap is disposed once the
                        // TextureMap constructor returns.
                        material.textureMaps[ShaderUniformName.DiffuseTexture] = new TextureMap(image);
                    }
                }
            }
        }

        public Material GetMaterialByName(string name)
        {
            Material material;
            if (!materials.TryGetValue(name, out material))
            {
                Logger.LogError(Logger.ErrorState.CRITICAL_PROGRAM_ERROR, "Missing material " + name);
                return null;
            }
            return material;
        }

        public TextureMap GetColorTextureByName(string name)
        {
            TextureMap texture;
            if (!colorTextures.TryGetValue(name, out texture))
            {
                // Builds a 1 x 1 texture of the named system colour, such as "Red", and caches it
                // so each name is made once.
                using (var image = new Bitmap(1, 1))
                {
                    image.SetPixel(0, 0, Color.FromName(name));
                    texture = new TextureMap(image);
                }
                colorTextures[name] = texture;
            }
            return texture;
        }

        public void AddNewMaterial(Material material)
        {
            // A duplicate name replaces the earlier material.
            materials[material.materialName] = material;
        }
    }
}
