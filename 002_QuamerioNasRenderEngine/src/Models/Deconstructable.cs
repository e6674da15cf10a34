/*
 * Gives subclasses a one-way flag so each Deconstruct override releases resources at most once and
 * returns early on repeat calls.
 */
namespace Quamerio.Nas.Render.Engine.Models;

public abstract class Deconstructable
{
    private protected bool mIsDeconstructed;

    internal virtual void Deconstruct()
    {
        if (this.mIsDeconstructed)
        {
            return;
        }

        this.mIsDeconstructed = true;
    }
}
