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
uniform vec2 offset;
uniform int checkerWidth;
out vec4 fragColor;
void main()
{
    vec2 cell = floor((gl_FragCoord.xy + offset) / float(checkerWidth));
    if (mod(cell.x + cell.y, 2.0) >= 1.0)
        discard;
    fragColor = color;
}
