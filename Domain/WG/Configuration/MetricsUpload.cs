namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Device configuration settings for where to upload metrics to.
/// </summary>
public class MetricsUpload
{
    /// <summary>
    /// XmlSerializer writes this untagged public property as an element named RemotePath.
    /// </summary>
    public string RemotePath { get; set; }
}
