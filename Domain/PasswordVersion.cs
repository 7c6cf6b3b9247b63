namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// The password hash format a device reads: V1 is the MD5 form, V2 the newer one.
    /// </summary>
    public enum PasswordVersion
    {
        V1 = 0,
        MD5 = V1,
        V2 = 1
    }
}
