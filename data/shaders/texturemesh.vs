#version 330 core
layout(location = 0) in vec3 aPosition;
layout(location = 2) in vec2 aTexCoord;
uniform mat4 uWorldMatrix, uViewMatrix, uProjectionMatrix;
out vec2 vTexCoord;

void main()
{
    gl_Position = uProjectionMatrix * uViewMatrix * uWorldMatrix * vec4(aPosition, 1.0);
    gl_PointSize = 2.0;
    vTexCoord = aTexCoord;
}
