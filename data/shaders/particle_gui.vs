#version 330 core
layout(location = 0) in vec3 aPosition;
layout(location = 2) in vec2 aTexCoord;
layout(location = 3) in vec3 aColor;
uniform mat4 uWorldMatrix, uProjectionMatrix;
uniform float ucTime;
uniform vec3 ucDirection;
uniform float ucRandomness, ucSpawnWindow, ucLifeTime, ucAcceleration, ucSpawnOnce;
uniform vec3 ucEndPosition;
out vec3 vColor;

// r, the point's random number, is its texcoord's x.
void main()
{
    float r = aTexCoord.x;
    float age = ucTime - r * ucSpawnWindow;
    bool hidden = age < 0.0 || (ucSpawnOnce > 0.5 && age > ucLifeTime);
    if (ucSpawnOnce < 0.5)
    {
        age = mod(age, ucLifeTime);
    }
    float t = age / ucLifeTime;
    vec3 position = aPosition + (ucDirection + ucRandomness * (r - 0.5)) * age + (ucEndPosition - aPosition) * ucAcceleration * t * t;
    gl_Position = uProjectionMatrix * uWorldMatrix * vec4(position, 1.0);
    if (hidden)
    {
        // Outside the clip volume.
        gl_Position = vec4(0.0, 0.0, 2.0, 1.0);
    }
    gl_PointSize = 2.0;
    vColor = aColor;
}
