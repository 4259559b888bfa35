#version 330 core
in vec3 vNormal;
in vec2 vTexCoord;
in float vDistance;
uniform sampler2D uDiffuseTexture;
uniform vec3 uLightDirection, uLightColor;
uniform float uLightAmbient, uLightIntensity, ucCameraFar, ucSkyColor;
out vec4 fragColor;

void main()
{
    float light = uLightAmbient + uLightIntensity * max(dot(normalize(vNormal), normalize(uLightDirection)), 0.0);
    vec3 color = texture(uDiffuseTexture, vTexCoord).rgb * uLightColor * light;
    vec3 fog = mix(vec3(0.7, 0.8, 0.95), vec3(0.9, 0.5, 0.3), ucSkyColor);
    fragColor = vec4(mix(color, fog, smoothstep(0.5 * ucCameraFar, ucCameraFar, vDistance)), 1.0);
}
