/*
 * Updates a state capture with an optional URI; the response holds an id that can be set only
 * through its constructor.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class UpdateStateCaptureRequestModel
{
    public string? Uri { get; set; }
}

public class UpdateStateCaptureResponseModel
{
    public UpdateStateCaptureResponseModel(Guid id)
    {
        Id = id;
    }

    public Guid Id { get; }
}
