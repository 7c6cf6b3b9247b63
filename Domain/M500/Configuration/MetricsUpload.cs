/*
 * Metrics upload target path; it has no attribute, so it serializes as a RemotePath element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class MetricsUpload
{
    public string RemotePath { get; set; }
}
