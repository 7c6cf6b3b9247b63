using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Represents a row in the <c>certificate</c> table within the database.
/// </summary>
/// <param name="Id">Unique identifier of the row.</param>
/// <param name="Version">Version number for OCC purposes.</param>
/// <param name="Certificate">The binary contents of a certificate.</param>
/// <param name="CreatedOn">The UTC <see cref="DateTime"/> the certificate was created on.</param>
/// <param name="ExpiresOn">The UTC <see cref="DateTime"/> the certificate expires.</param>
public record StoredCertificateRecord(
    long Id,
    long Version,
    [property: Column("certificate")] byte[] Certificate,
    [property: Column("created_date")] DateTime CreatedOn,
    [property: Column("expiry_date")] DateTime ExpiresOn) : RecordBase(Id, Version)
{
    /// <summary>
    /// Sets the UTC <see cref="DateTime"/> the certificate was withdrawn on (if set) within the <c>withdrawn_date</c> column of the database.
    /// </summary>
    [Column("withdrawn_date")]
    public DateTime? WithdrawnOn { get; set; } = null;

    /// <summary>
    /// Sets the <c>private_key_id</c> column within the database if assigned.
    /// </summary>
    [Column("private_key_id")]
    public long? PrivateKeyId { get; protected set; } = null;

    /// <summary>
    /// Sets the list of certificate types in the <c>certificate_type_mapping</c> table that reference this row.
    /// Will be <c>null</c> unless retrieved from the database.
    /// </summary>
    public IList<StoredCertificateTypeMappingRecord>? CertificateTypes { get; set; } = null;
}
