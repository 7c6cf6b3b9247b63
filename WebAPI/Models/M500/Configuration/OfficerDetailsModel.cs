/*
 * Officer entry returned by the configurations endpoint, produced by the message mutator from
 * service officer details.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Configuration
{
    public class OfficerDetailsModel
    {
        /// <summary>
        /// The null! initializers mark these as non-nullable even though they start as null until
        /// assigned. Password and BadgeId start as empty strings instead.
        /// </summary>
        public string Guid { get; set; } = null!;
        public string Name { get; set; } = null!;
        public string FirstName { get; set; } = null!;
        public string LastName { get; set; } = null!;
        public string Password { get; set; } = string.Empty;
        public string BadgeId { get; set; } = string.Empty;
        public bool IsSupervisor { get; set; }
        public object? Preferences { get; set; } = null!;
    }
}
