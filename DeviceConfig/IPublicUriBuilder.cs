/*
 * Contract that resolves public URIs for the EMAPI server and for streaming.
 */
namespace Minotor.Boundary.DeviceConfig
{
    public interface IPublicUriBuilder
    {
        Task<Uri> BuildEmapiUriAsync(string host, int? port);
        Task<Uri> BuildStreamingUriAsync(string uri);
    }
}
