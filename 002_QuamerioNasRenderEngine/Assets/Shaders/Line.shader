#shader vertex
#version 330 core
layout(location = 0) in vec2 aPosition;
layout(location = 1) in float aDistance;
uniform mat4 projection;
uniform mat4 model;
out float vDistance;
void main()
{
    gl_Position = projection * model * vec4(aPosition, 0.0, 1.0);
    vDistance = aDistance;
}

#shader fragment
#version 330 core
uniform vec4 color;
uniform uint stipplePattern;
uniform int stippleFactor;
uniform int patternLength;
in float vDistance;
out vec4 fragColor;
void main()
{
    // Each pattern bit covers stippleFactor pixels of the distance along the line.
    uint bit = uint(int(floor(vDistance / float(stippleFactor))) % patternLength);
    if (((stipplePattern >> bit) & 1u) == 0u)
        discard;
    fragColor = color;
}
