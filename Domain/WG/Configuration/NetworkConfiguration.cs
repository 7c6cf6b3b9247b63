/*
 * Describes a device's network settings: a metrics target, a primary and an optional secondary
 * backend server with domain names and ports, DNS servers, transfer protocols, wired interfaces
 * and backend authentication. The secondary port and LTE flag are nullable and have
 * ShouldSerialize methods, so XmlSerializer omits them when null. The primary port is an int, so
 * it is always written.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class NetworkConfiguration
{
    [XmlElement]
    public MetricsUpload MetricsUpload { get; set; }

    [XmlElement]
    public BackendServer BackendServer { get; set; }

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
    
    [XmlElement]
    public int? SecondaryBackendServerPort { get; set; }

    /// <summary>
    /// XmlSerializer calls this before writing the element; a null port returns false and no
    /// SecondaryBackendServerPort element appears.
    /// </summary>
    public bool ShouldSerializeSecondaryBackendServerPort()
    {
        return this.SecondaryBackendServerPort.HasValue;
    }

    [XmlElement]
    public bool? SecondaryBackendServerTreatAsLte { get; set; }

    public bool ShouldSerializeSecondaryBackendServerTreatAsLte()
    {
        return this.SecondaryBackendServerTreatAsLte.HasValue;
    }

    [XmlElement]
    public EthernetConfiguration EthernetConfiguration { get; set; }

    [XmlElement]
    public DvrEthernetConfiguration DvrEthernetConfiguration { get; set; }

    [XmlElement]
    public BackendServerAuthentication BackendServerAuthentication { get; set; }
}
