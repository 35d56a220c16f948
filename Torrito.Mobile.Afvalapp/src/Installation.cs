/*
 * Describes one device installation for push registration, with an id, platform, push channel and
 * tag list, serialized under the camelCase JSON names that JsonProperty gives.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torrito.Mobile.Afvalapp
{
  public class Installation
  {
    [JsonProperty(PropertyName = "installationId")]
    public string InstallationId { get; set; }

    [JsonProperty(PropertyName = "platform")]
    public string Platform { get; set; }

    [JsonProperty(PropertyName = "pushChannel")]
    public string PushChannel { get; set; }

    [JsonProperty(PropertyName = "tags")]
    public List<string> Tags { get; set; }
  }
}
