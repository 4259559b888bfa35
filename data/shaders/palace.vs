#version 330 core
layout(location = 0) in vec3 aPosition;
layout(location = 1) in vec3 aNormal;
layout(location = 2) in vec2 aTexCoord;
uniform mat4 uWorldMatrix, uViewMatrix, uProjectionMatrix;
out vec3 vNormal;
out vec2 vTexCoord;

void main()
{
    gl_Position = uProjectionMatrix * uViewMatrix * uWorldMatrix * vec4(aPosition, 1.0);
    vNormal = mat3(uWorldMatrix) * aNormal;
    vTexCoord = aTexCoord;
}
