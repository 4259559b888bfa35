#version 330 core
in vec2 vTexCoord;
uniform sampler2D uDiffuseTexture;
out vec4 fragColor;

void main()
{
    fragColor = texture(uDiffuseTexture, vTexCoord);
}
