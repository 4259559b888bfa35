#version 330 core
layout(location = 0) in vec3 aPosition;
layout(location = 2) in vec2 aTexCoord;
uniform mat4 uWorldMatrix, uViewMatrix, uProjectionMatrix;
out vec2 vTexCoord;

// The sky stays around the camera: the view's translation is left out.
void main()
{
    gl_Position = uProjectionMatrix * mat4(mat3(uViewMatrix)) * uWorldMatrix * vec4(aPosition, 1.0);
    vTexCoord = aTexCoord;
}
