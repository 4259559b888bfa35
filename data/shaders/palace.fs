#version 330 core
in vec3 vNormal;
in vec2 vTexCoord;
uniform sampler2D uDiffuseTexture;
uniform vec3 uLightDirection, uLightColor;
uniform float uLightAmbient, uLightIntensity, ucTexAlpha;
out vec4 fragColor;

// The palace appears from the ground up: its texcoord's x is its height, 0 at the bottom.
void main()
{
    if (vTexCoord.x > ucTexAlpha)
    {
        discard;
    }
    float light = uLightAmbient + uLightIntensity * max(dot(normalize(vNormal), normalize(uLightDirection)), 0.0);
    fragColor = vec4(texture(uDiffuseTexture, vTexCoord).rgb * uLightColor * light, 1.0);
}
