namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1;

using Asp.Versioning;
using Base;
using Minotor.Boundary.Serialization;
using Mutators;
using Services;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;

/// <summary>
/// Represents an API controller to manage recording events.
/// </summary>
[ApiVersion("1.0")]
public class RecordingEventsController : RecordingEventsControllerBase
{
    /// <summary>
    /// Create a new instance of <see cref="RecordingEventsController"/>
    /// </summary>
    /// <param name="recordingEventService"><see cref="IRecordingEventService"/></param>
    /// <param name="messageMutator"><see cref="IRecordingEventMessageMutator"/></param>
    /// <param name="httpRequestParser"><see cref="IHttpRequestParser"/></param>
    /// <param name="jsonSerializer"><see cref="IJsonSerializer"/></param>
    /// <param name="logger"><see cref="IDeviceLogger{RecordingEventsController}"/></param>
    public RecordingEventsController(IRecordingEventService recordingEventService, IRecordingEventMessageMutator messageMutator,
                                     IHttpRequestParser httpRequestParser, IJsonSerializer jsonSerializer, IDeviceLogger<RecordingEventsController> logger)
     : base(recordingEventService, messageMutator, httpRequestParser, jsonSerializer, logger)
    {
    }
}
