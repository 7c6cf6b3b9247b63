/*
 * State capture creation request by file name; the response holds an id that can be set only
 * through its constructor.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class CreateStateCaptureRequestModel
{
    public string FileName { get; set; } = null!;
}

public class CreateStateCaptureResponseModel
{
    public CreateStateCaptureResponseModel(Guid id)
    {
        Id = id;
    }
    public Guid Id { get; }
}
