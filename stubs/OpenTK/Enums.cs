// Stands in for the OpenTK 4 OpenGL enums the engine uses; each value is the OpenGL constant.
namespace OpenTK.Graphics.OpenGL;

public enum GetPName
{
    MaxTextureSize = 0x0D33,
    MajorVersion = 0x821B,
    MinorVersion = 0x821C,
    DrawFramebufferBinding = 0x8CA6,
}

public enum EnableCap
{
    DepthTest = 0x0B71,
    StencilTest = 0x0B90,
    Blend = 0x0BE2,
    Multisample = 0x809D,
}

public enum DepthFunction
{
    Lequal = 0x0203,
}

public enum BlendingFactor
{
    SrcAlpha = 0x0302,
    OneMinusSrcAlpha = 0x0303,
}

public enum FramebufferTarget
{
    ReadFramebuffer = 0x8CA8,
    DrawFramebuffer = 0x8CA9,
    Framebuffer = 0x8D40,
}

[Flags]
public enum ClearBufferMask
{
    DepthBufferBit = 0x0100,
    StencilBufferBit = 0x0400,
    ColorBufferBit = 0x4000,
}

public enum TextureTarget
{
    Texture2D = 0x0DE1,
    Texture2DMultisample = 0x9100,
}

public enum TextureTargetMultisample
{
    Texture2DMultisample = 0x9100,
}

public enum PixelInternalFormat
{
    Rgb = 0x1907,
    Rgba8 = 0x8058,
    R8 = 0x8229,
}

public enum FramebufferAttachment
{
    ColorAttachment0 = 0x8CE0,
}

public enum FramebufferErrorCode
{
    FramebufferComplete = 0x8CD5,
}

public enum BlitFramebufferFilter
{
    Nearest = 0x2600,
}

public enum BufferTarget
{
    ArrayBuffer = 0x8892,
    ElementArrayBuffer = 0x8893,
}

public enum BufferUsageHint
{
    StaticDraw = 0x88E4,
}

public enum VertexAttribPointerType
{
    Float = 0x1406,
}

public enum PrimitiveType
{
    Lines = 0x0001,
    LineStrip = 0x0003,
    Triangles = 0x0004,
}

public enum StencilFunction
{
    Equal = 0x0202,
    Always = 0x0207,
}

public enum StencilOp
{
    Keep = 0x1E00,
    Replace = 0x1E01,
}

public enum TextureParameterName
{
    TextureMagFilter = 0x2800,
    TextureMinFilter = 0x2801,
    TextureWrapS = 0x2802,
    TextureWrapT = 0x2803,
}

/// <summary>
/// This stub's All holds only three values. OpenTK's All lists every OpenGL constant, so other
/// values used elsewhere will not compile here.
/// </summary>
public enum All
{
    Linear = 0x2601,
    Repeat = 0x2901,
    ClampToEdge = 0x812F,
}

public enum TextureMinFilter
{
    Nearest = 0x2600,
}

public enum TextureMagFilter
{
    Nearest = 0x2600,
}

public enum TextureWrapMode
{
    ClampToEdge = 0x812F,
}

public enum PixelFormat
{
    Red = 0x1903,
    Rgb = 0x1907,
}

public enum PixelType
{
    UnsignedByte = 0x1401,
}

public enum DrawElementsType
{
    UnsignedInt = 0x1405,
}

public enum PixelStoreParameter
{
    UnpackAlignment = 0x0CF5,
}

public enum TextureUnit
{
    Texture0 = 0x84C0,
}

public enum ShaderType
{
    FragmentShader = 0x8B30,
    VertexShader = 0x8B31,
}

public enum ActiveUniformType
{
    Int = 0x1404,
    UnsignedInt = 0x1405,
    Float = 0x1406,
    FloatVec2 = 0x8B50,
    FloatVec4 = 0x8B52,
    FloatMat4 = 0x8B5C,
}

public enum GetProgramParameterName
{
    LinkStatus = 0x8B82,
    ActiveUniforms = 0x8B86,
}
