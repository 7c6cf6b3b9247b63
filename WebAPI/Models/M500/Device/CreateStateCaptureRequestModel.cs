/*
 * Request body naming the file for a new state capture; the name may be null.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class CreateStateCaptureRequestModel
    {
        public string? FileName { get; set; }
    }
}
