namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// Stored as smallint in pss_role_permission.permission.
    /// </summary>
    public enum Permission : short
    {
        VIEW_DEVICE_USERS_AND_GROUPS = 0,
        DownloadNewPolicy = 1
    }
}
