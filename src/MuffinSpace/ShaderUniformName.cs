namespace MuffinSpace
{
    // The GLSL name of each is "u" + its name.
    public enum ShaderUniformName
    {
        WorldMatrix,
        ViewMatrix,
        ProjectionMatrix,
        LightDirection,
        LightColor,
        LightAmbient,
        LightIntensity,
        DiffuseTexture,
        ColorAlpha
    }
}
