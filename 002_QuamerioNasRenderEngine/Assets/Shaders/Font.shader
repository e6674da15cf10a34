#shader vertex
#version 330 core
layout(location = 0) in vec2 aPosition;
layout(location = 1) in vec2 aTexture;
layout(location = 2) in vec4 aColor;
layout(location = 3) in vec4 aBackgroundColor;
uniform mat4 projection;
uniform mat4 model;
out vec2 vTexture;
out vec4 vColor;
out vec4 vBackgroundColor;
void main()
{
    gl_Position = projection * model * vec4(aPosition, 0.0, 1.0);
    vTexture = aTexture;
    vColor = aColor;
    vBackgroundColor = aBackgroundColor;
}

#shader fragment
#version 330 core
uniform sampler2D glyphs;
in vec2 vTexture;
in vec4 vColor;
in vec4 vBackgroundColor;
out vec4 fragColor;
void main()
{
    // The atlas holds glyph coverage in its red channel.
    fragColor = mix(vBackgroundColor, vColor, texture(glyphs, vTexture).r);
}
