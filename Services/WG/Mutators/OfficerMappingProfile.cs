/*
 * AutoMapper profile that builds OfficerDetails and Officer objects from UserOrGroupRecord through
 * construction callbacks. Both maps take DisplayName, fall back to Username when it is null or
 * empty, and pass that name to Split for the first and last names. Only OfficerDetails also gets a
 * badge id taken from the record's RFID entries.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WG.Messages;
using System;
using System.Linq;

namespace Minotor.Boundary.Services.WG.Mutators
{
    /// <summary>
    /// Mapping profile used for mapping UserOrGroupRecordss to their respective messages.
    /// </summary>
    public class OfficerMappingProfile : Profile
    {
        /// <summary>
        /// Constructor for mapping profile.
        /// </summary>
        public OfficerMappingProfile()
        {
            // Null source collections and values stay null in destinations rather than becoming
            // empty collections or defaults.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            Init();
        }

        private void Init()
        {
            this.CreateMap<UserOrGroupRecord, OfficerDetails>()
                .ConstructUsing((x, _) =>
                {
                    var displayName = string.IsNullOrEmpty(x.DisplayName) ? x.Username : x.DisplayName;
                    var (firstName, lastName) = Split(displayName!);
                    var officerDetails = CreateOfficerDetails(x.Uuid, displayName!, (firstName, lastName));
                    // Picks the lowest RfidId; BadgeId is null when RfidIds is null.
                    officerDetails.BadgeId = x.RfidIds?.Select(y => y.RfidId).MinBy(y => y);
                    return officerDetails;
                });

            this.CreateMap<UserOrGroupRecord, Officer>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ConstructUsing((x, _) =>
                {
                    var displayName = string.IsNullOrEmpty(x.DisplayName) ? x.Username : x.DisplayName;
                    return CreateOfficer(x.Uuid, displayName!, Split(displayName!));
                });
        }

        private static OfficerDetails CreateOfficerDetails(Guid id, string name, (string, string) names) =>
            new(id, name, names.Item1, names.Item2);

        private static Officer CreateOfficer(Guid id, string name, (string, string) names) =>
            new(id, names.Item1, names.Item2, name, null);

        private static (string FirstName, string LastName) Split(string displayName)
        {
            // "Ana Maria Silva" yields ("Ana", "Silva"); a single word like "Admin" yields
            // ("Admin", "Admin"); a leading space yields an empty first name.
            var names = displayName.Split(" ", StringSplitOptions.None);
            return new(names[0], names[names.Length - 1]);
        }
    }
}
