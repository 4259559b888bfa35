#version 330 core
in vec2 vTexCoord;
uniform sampler2D uDiffuseTexture;
uniform float uColorAlpha;
out vec4 fragColor;

void main()
{
    vec4 color = texture(uDiffuseTexture, vTexCoord);
    fragColor = vec4(color.rgb, color.a * clamp(uColorAlpha, 0.0, 1.0));
}
