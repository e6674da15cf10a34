#shader vertex
#version 330 core
layout(location = 0) in vec2 aPosition;
uniform mat4 projection;
uniform mat4 model;
void main()
{
    gl_Position = projection * model * vec4(aPosition, 0.0, 1.0);
}

#shader fragment
#version 330 core
uniform vec4 color;
uniform float cross3Rotation;
out vec4 fragColor;
void main()
{
    // Cross hatching, turned by cross3Rotation degrees.
    float a = radians(cross3Rotation);
    vec2 p = mat2(cos(a), sin(a), -sin(a), cos(a)) * gl_FragCoord.xy;
    vec2 m = mod(p, 8.0);
    if (m.x >= 1.0 && m.y >= 1.0)
        discard;
    fragColor = color;
}
