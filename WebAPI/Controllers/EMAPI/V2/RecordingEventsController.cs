/*
 * Exposes the recording-event controller base under API version 2.0, passing its injected services
 * unchanged to the base constructor.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;
using Minotor.Boundary.WebAPI.Mutators;
using Minotor.Boundary.WebAPI.Services;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.Services.Logging;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V2
{
    /// <summary>
    /// It declares no actions of its own; whatever endpoints it has come from
    /// RecordingEventsControllerBase.
    /// </summary>
    [ApiVersion("2.0")]
    public class RecordingEventsController : RecordingEventsControllerBase
    {
        public RecordingEventsController(
            IRecordingEventService recordingEventService,
            IRecordingEventMessageMutator messageMutator,
            IHttpRequestParser httpRequestParser,
            IJsonSerializer jsonSerializer,
            IDeviceLogger<RecordingEventsController> logger) :
            base(recordingEventService, messageMutator, httpRequestParser, jsonSerializer, logger)
        {
        }
    }
}
