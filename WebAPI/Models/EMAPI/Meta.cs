/*
 * Metadata block for the envelope: an id and a name plus feature flags, each of which stays false
 * unless set.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class Meta
{
    public string Id { get; set; } = null!;

    public string Name { get; set; } = null!;

    public bool AllowCategoryEdit { get; set; }

    public bool AllowOfficerEdit { get; set; }

    public bool AllowDelete { get; set; }

    public bool AutoAssignUser { get; set; }

    public bool AutoLinkEvents { get; set; }

    public bool EnableAccessPoint { get; set; }

    public bool EnableDockAndGo { get; set; }

    public bool PromptBeforeImport { get; set; }

    public bool RequireCategory { get; set; }

    public bool UsePreSharedKey { get; set; }
}
