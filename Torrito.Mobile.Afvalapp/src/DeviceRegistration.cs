/*
 * Carries a single registration id, read and written as the JSON field "id".
 */
using Newtonsoft.Json;

namespace Torrito.Mobile.Afvalapp
{
  public class DeviceRegistration
  {
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }
  }
}
