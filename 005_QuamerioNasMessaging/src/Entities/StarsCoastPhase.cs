/*
 * Three coast phases; None is zero and the default, before Phase1 and Phase2.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum StarsCoastPhase
{
    None,
    Phase1,
    Phase2
}
