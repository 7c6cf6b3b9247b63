/*
 * Abstract root of each device configuration document, serialized under the SystemConfig element.
 * The XmlInclude attributes register four derived configurations, so a serializer built for this
 * base type can write and read them and mark the concrete type with xsi:type. Identity fields,
 * device and department info, and LVS, permission and live stream blocks live here; derived types
 * add their own elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Device configuration for SyriRio devices that allows for management of SyriRio features.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "Adding new SyriRio device schema", dated: 23 December 2022.
/// </remarks>
[XmlRoot("SystemConfig", IsNullable = false)]
[XmlInclude(typeof(M500Configuration))]
[XmlInclude(typeof(Bodyworn.V700.V700Configuration))]
[XmlInclude(typeof(M500EConfiguration))]
[XmlInclude(typeof(SvxConfiguration))]
public abstract class WGDeviceConfiguration
{
    [XmlElement]
    public string ConfigName { get; set; }

    [XmlElement]
    public Guid DeviceConfigurationId { get; set; }

    [XmlElement]
    public Guid AgencyId { get; set; }

    [XmlElement]
    public string ContentsRevision { get; set; }

    [XmlElement]
    public string ConfigSource { get; set; }

    [XmlElement]
    public DeviceInfo DeviceInfo { get; set; }

    [XmlElement]
    public DepartmentInfo DepartmentInfo { get; set; }

    [XmlElement]
    public LvsConfiguration LvsConfiguration { get; set; }

    [XmlElement]
    public Permissions Permissions { get; set; }

    [XmlElement]
    public LiveStreamConfiguration LiveStreamConfiguration { get; set; }

    /// <summary>
    /// XmlIgnore keeps this list out of serialized output and leaves it unset when a document is
    /// read.
    /// </summary>
    [XmlIgnore]
    public IList<XmlOverrideDirective> OverrideDirectives { get; set; }
}
