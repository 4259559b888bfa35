/*
 * A named material whose texture maps are keyed by the shader uniform they bind to.
 */
using System.Collections.Generic;

namespace MuffinSpace
{
    public class Material
    {
        public string materialName;
        public Dictionary<ShaderUniformName, TextureMap> textureMaps = new Dictionary<ShaderUniformName, TextureMap>();

        public Material(string name)
        {
            materialName = name;
        }
    }
}
