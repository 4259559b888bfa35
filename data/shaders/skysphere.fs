#version 330 core
in vec2 vTexCoord;
uniform sampler2D uDiffuseTexture;
uniform float ucTexYMax, ucTexture;
out vec4 fragColor;

// ucTexture picks the texture's column (the sky's colour); the stars show through as it grows.
void main()
{
    fragColor = vec4(texture(uDiffuseTexture, vec2(ucTexture, vTexCoord.y * ucTexYMax)).rgb, 1.0 - 0.5 * ucTexture);
}
