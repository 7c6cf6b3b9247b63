/*
 * Network section: metrics upload, primary and secondary backend servers with their domain names
 * and ports, DNS servers, Ethernet, DVR Ethernet and LTE subsections.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class NetworkConfiguration
{
    [XmlElement]
    public MetricsUpload MetricsUpload { get; set; }

    [XmlElement]
    public BackendServer BackendServer { get; set; }

    /// <summary>
    /// Uses the same BackendServer type as the primary and differs from it only by element name.
    /// </summary>
    [XmlElement]
    public BackendServer SecondaryBackendServer { get; set; }

    [XmlElement]
    public TransferProtocols TransferProtocols { get; set; }

    [XmlElement]
    public string DnsServer1 { get; set; }

    [XmlElement]
    public string DnsServer2 { get; set; }

    [XmlElement]
    public string BackendServerDomainName { get; set; }

    [XmlElement]
    public string SecondaryBackendServerDomainName { get; set; }

    [XmlElement]
    public int BackendServerPort { get; set; }

    /// <summary>
    /// A nullable int with no ShouldSerialize method, so null is written as an xsi:nil element
    /// rather than left out.
    /// </summary>
    [XmlElement]
    public int? SecondaryBackendServerPort { get; set; }

    [XmlElement]
    public EthernetConfiguration EthernetConfiguration { get; set; }

    [XmlElement]
    public DvrEthernetConfiguration DvrEthernetConfiguration { get; set; }

    [XmlElement]
    public LteConfiguration Lte { get; set; }

    /// <summary>
    /// XmlIgnore keeps hotspots out of both writing and reading, so XML never fills this property.
    /// </summary>
    [XmlIgnore]
    public WiFiHotspotsConfiguration WiFiHotspots { get; set; }
}
