/*
 * Request body giving a state capture's URI, which may be null.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class UpdateStateCaptureRequestModel
    {
        public string? Uri { get; set; }
    }
}
