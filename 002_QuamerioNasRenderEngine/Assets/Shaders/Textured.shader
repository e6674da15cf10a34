#shader vertex
#version 330 core
layout(location = 0) in vec2 aPosition;
layout(location = 1) in vec2 aTexture;
uniform mat4 projection;
uniform mat4 model;
out vec2 vTexture;
void main()
{
    gl_Position = projection * model * vec4(aPosition, 0.0, 1.0);
    vTexture = aTexture;
}

#shader fragment
#version 330 core
uniform float brightness;
uniform sampler2D image;
in vec2 vTexture;
out vec4 fragColor;
void main()
{
    fragColor = vec4(texture(image, vTexture).rgb * brightness, 1.0);
}
