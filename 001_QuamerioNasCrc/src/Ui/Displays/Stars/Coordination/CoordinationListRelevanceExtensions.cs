/*
 * Lets callers test one side without listing cases: Both counts as both sender and receiver, and
 * None counts as neither.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public static class CoordinationListRelevanceExtensions
{
    public static bool IsSender(this CoordinationListRelevance relevance) =>
        relevance == CoordinationListRelevance.Sender ||
        relevance == CoordinationListRelevance.Both;
    
    public static bool IsReceiver(this CoordinationListRelevance relevance) =>
        relevance == CoordinationListRelevance.Receiver ||
        relevance == CoordinationListRelevance.Both;
}
