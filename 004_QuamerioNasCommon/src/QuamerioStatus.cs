using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Quamerio.Nas.Common
{
    /// <summary>
    /// Contains various URLs that provide QUAMERIO network information
    /// </summary>
    public class QuamerioStatus
    {
        /// <summary>
        /// The URLs for one or more METAR data providers
        /// </summary>
        [JsonPropertyName("metar")]
        public List<string> MetarUrls { get; set; } = new();
    }
}
