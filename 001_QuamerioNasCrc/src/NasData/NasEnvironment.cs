/*
 * Record holding one environment's name, client hub and API base URLs, and its disabled and
 * sweatbox flags, all settable only at initialization.
 */
namespace Quamerio.Nas.Crc.NasData;

public record NasEnvironment(string Name, string ClientHubUrl, string ApiBaseUrl, bool IsDisabled, bool IsSweatbox)
{
    public string Name { get; init; } = Name;
    public string ClientHubUrl { get; init; } = ClientHubUrl;
    public string ApiBaseUrl { get; init; } = ApiBaseUrl;
    public bool IsDisabled { get; init; } = IsDisabled;
    public bool IsSweatbox { get; init; } = IsSweatbox;
}
