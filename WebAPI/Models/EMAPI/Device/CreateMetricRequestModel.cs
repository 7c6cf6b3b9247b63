/*
 * Metric creation request with an optional file name; the response exposes an id that can be set
 * only through its constructor.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class CreateMetricRequestModel
{
    public string? FileName { get; set; }
}

public class CreateMetricResponseModel
{
    public CreateMetricResponseModel(Guid id)
    {
        Id = id;
    }

    public Guid Id { get; }
}
