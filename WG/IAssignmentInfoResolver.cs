using System.Threading.Tasks;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Resolves the stored roaming profiles that a device assignment refers to
    /// </summary>
    public interface IAssignmentInfoResolver
    {
        Task<RoamingProfiles?> FindRoamingProfilesAsync(AssignmentInfoBase assignmentInfo);
    }
}
