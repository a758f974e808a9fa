/*
 * Request payload for the eval-check POST, serialized to JSON with null properties left out.
 */
namespace ZooClient
{
  class CloudZooEvalCheckBody
  {
    public string ProductId { get; set; }
    public string UserDeviceId { get; set; }
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string LeaseId { get; set; }
    public string ClientName { get; set; }
    public string ClientVersion { get; set; }
  }
}
