namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// Stored as smallint in certificate_type_mapping.certificate_type.
    /// </summary>
    public enum StoredCertificateType : short
    {
        VmsCerts = 0,
        VmaRetention = 1
    }
}
