#version 330 core
layout(location = 0) in vec3 aPosition;
layout(location = 2) in vec2 aTexCoord;
uniform mat4 uWorldMatrix, uProjectionMatrix;
out vec2 vTexCoord;

void main()
{
    gl_Position = uProjectionMatrix * uWorldMatrix * vec4(aPosition, 1.0);
    vTexCoord = aTexCoord;
}
