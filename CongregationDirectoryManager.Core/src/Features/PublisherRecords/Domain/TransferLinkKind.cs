namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>The kind of link a transfer or removal clears; the short names are the dialog's.</summary>
public enum TransferLinkKind
{
    GroupOverseer,
    GroupAssistant,
    InactiveCare,
    PrisonAssignment,
    OutsiderResponsible,
    Overseer = GroupOverseer,
    Assistant = GroupAssistant,
    Care = InactiveCare,
    Prison = PrisonAssignment,
}
