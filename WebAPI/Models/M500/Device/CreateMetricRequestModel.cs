/*
 * Request body naming the file for a new metric; the name may be null.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class CreateMetricRequestModel
    {
        public string? FileName { get; set; }
    }
}
