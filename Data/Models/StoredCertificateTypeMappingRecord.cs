using System.ComponentModel.DataAnnotations.Schema;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Represents a row in the <c>certificate_type_mapping</c> table within the database.
/// </summary>
/// <param name="CertificateId">The foreign key that references the associated <see cref="StoredCertificateRecord"/>.</param>
/// <param name="Type">The <see cref="StoredCertificateType"/> for this certificate type mapping.</param>
public record StoredCertificateTypeMappingRecord(
    [property: Column("certificate_id")] long CertificateId,
    [property: Column("certificate_type")] StoredCertificateType Type)
{
    /// <summary>
    /// Sets the <see cref="StoredCertificateRecord"/> that this mapping references if retrieved from the database.
    /// Will be <c>null</c> unless retrieved from the database.
    /// </summary>
    public StoredCertificateRecord? Certificate { get; set; } = null;
}
