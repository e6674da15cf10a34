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
uniform vec4 contrastColor;
uniform float tileScale;
uniform sampler2D tile;
out vec4 fragColor;
void main()
{
    // The texture repeats every tileScale pixels; its lit texels take the contrast color.
    fragColor = mix(color, contrastColor, texture(tile, gl_FragCoord.xy / tileScale).r);
}
