using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

/// <summary>
/// Adds the programmable buttons to the department info.
/// </summary>
public class SvxDepartmentInfo : DepartmentInfo
{
    [XmlElement]
    public SvxButtons Buttons { get; set; }
}
