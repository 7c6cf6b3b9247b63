/*
 * Metadata block attached to a response or to a related link: an identifier, a name and a set of
 * boolean permission and behavior flags. Any flag that is not set is false, because bool
 * properties start as false.
 */
namespace Minotor.Boundary.WebAPI.Models.M500
{
    public class Meta
    {
        public string Id { get; set; }
        public string Name { get; set; }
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
}
