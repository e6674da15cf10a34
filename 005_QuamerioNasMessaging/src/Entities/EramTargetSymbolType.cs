/*
 * Nine target symbol kinds, numbered zero to eight in declaration order; UncorrelatedPrimaryStrong
 * is the default.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum EramTargetSymbolType
{
    UncorrelatedPrimaryStrong,
    UncorrelatedPrimaryWeak,
    CorrelatedPrimary,
    UncorrelatedBeacon,
    CorrelatedBeacon,
    ReducedSeparation,
    IdentingBeacon,
    Mci,
    Vfr
}
