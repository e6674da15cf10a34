/*
 * Wraps an OpenGL framebuffer whose single color attachment is a 4-sample RGBA8 multisampled
 * texture. The constructor creates both GL names and allocates storage at once. If the framebuffer
 * turns out incomplete, it deletes both names before rethrowing. Resize does no GL work: it only
 * records the size and sets a flag. The next Render reallocates the texture before copying. Render
 * resolves the multisampled color buffer into the framebuffer the caller passes as savedBinding,
 * using the view manager's render size for both rectangles.
 */
#region Using Directives

using System.Drawing;

using OpenTK.Graphics.OpenGL;

using Quamerio.Nas.Render.Engine.Views;

#endregion

namespace Quamerio.Nas.Render.Engine.Models;

internal class FrameBuffer : Deconstructable
{
    private static readonly int MSAA_SAMPLE_COUNT = 4;
    private readonly int mTextureBufferHandle;
    private Size mSize;
    /// <summary>
    /// Set by Resize and cleared by Render, so texture reallocation always happens on the render
    /// path rather than where Resize is called.
    /// </summary>
    private bool mNeedsResize;

    internal int FrameBufferHandle { get; }

    internal FrameBuffer(Size size)
    {
        this.FrameBufferHandle = GL.GenFramebuffer();
        this.mTextureBufferHandle = GL.GenTexture();

        try
        {
            this.ResizeInternal(size);
        }
        catch
        {
            // Deletes both GL names created above when the completeness check throws, then
            // rethrows the original exception.
            this.Deconstruct();

            throw;
        }
    }

    internal void Resize(Size size)
    {
        this.mSize = size;
        this.mNeedsResize = true;
    }

    private void ResizeInternal(Size size)
    {
        // A zero-sized attachment cannot make a complete framebuffer, so each zero dimension is
        // raised to 1; for example, 800x0 becomes 800x1.
        if (size.Height == 0)
        {
            size = new(size.Width, 1);
        }

        if (size.Width == 0)
        {
            size = new(1, size.Height);
        }

        GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.FrameBufferHandle);

        GL.BindTexture(TextureTarget.Texture2DMultisample, this.mTextureBufferHandle);
        // Reallocating the storage of the same texture name keeps the attachment below pointing at
        // this texture; fixed sample locations are requested.
        GL.TexImage2DMultisample(
            TextureTargetMultisample.Texture2DMultisample,
            MSAA_SAMPLE_COUNT,
            PixelInternalFormat.Rgba8,
            size.Width,
            size.Height,
            true);

        GL.FramebufferTexture2D(
            FramebufferTarget.Framebuffer,
            FramebufferAttachment.ColorAttachment0,
            TextureTarget.Texture2DMultisample,
            this.mTextureBufferHandle,
            0);

        FramebufferErrorCode code = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
        if (code != FramebufferErrorCode.FramebufferComplete)
        {
            throw new ApplicationException(code.ToString());
        }

        // Unbinds both objects so later GL calls do not act on this framebuffer or texture by
        // accident.
        GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
        GL.BindTexture(TextureTarget.Texture2DMultisample, 0);
    }

    internal void Render(ViewManager viewManager, int savedBinding)
    {
        // Applies a pending Resize; only the last size passed before this call is used.
        if (this.mNeedsResize)
        {
            this.mNeedsResize = false;
            this.ResizeInternal(this.mSize);
        }

        // Source and destination rectangles are identical, as a blit out of a multisampled buffer
        // requires; the samples are resolved into savedBinding, and both read and draw bindings
        // stay set after return.
        GL.BindFramebuffer(FramebufferTarget.ReadFramebuffer, this.FrameBufferHandle);
        GL.BindFramebuffer(FramebufferTarget.DrawFramebuffer, savedBinding);

        GL.BlitFramebuffer(
            0,
            0,
            viewManager.RenderSize.Width,
            viewManager.RenderSize.Height,
            0,
            0,
            viewManager.RenderSize.Width,
            viewManager.RenderSize.Height,
            ClearBufferMask.ColorBufferBit,
            BlitFramebufferFilter.Nearest);
    }

    internal override void Deconstruct()
    {
        if (this.mIsDeconstructed)
        {
            return;
        }

        // Unbinds before deleting so the current binding never refers to a deleted name.
        GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
        GL.DeleteFramebuffer(this.FrameBufferHandle);

        GL.BindTexture(TextureTarget.Texture2DMultisample, 0);
        GL.DeleteTexture(this.mTextureBufferHandle);

        base.Deconstruct();
    }
}
