namespace Minotor.Boundary.Domain.WG
{
    /// <summary>
    /// Capabilities a device reports at check-in (device strings equal the names, "VmexStreaming" for LiveStreamingVmex).
    /// </summary>
    public enum SessionCapability
    {
        Unknown,
        RatfRequests,
        StateCaptureRequests,
        Checkout,
        RemoteRecording,
        LiveStreamingVmex,
        SupportsAllOfDstuDisplayAndV300CameraUrls,
        SupportsV300CameraUrls,
        SupportsV300MicrophoneUrls,
        SupportsDstuDisplayUrls,
        SupportsRecordControlViaTargetChange
    }
}
