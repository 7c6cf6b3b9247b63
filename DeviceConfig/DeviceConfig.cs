/*
 * Holds the assembled configuration for one device. The constructor sets every get-only value,
 * while Id, AssignmentInfo, RfidConfig and IdentityToken stay publicly settable, and
 * ContentsRevision and AdminPasswordHash can be changed only within the assembly.
 */
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using System.Collections.Generic;
using System;

namespace Minotor.Boundary.DeviceConfig
{
	public class DeviceConfig
	{
		public Guid Id { get; set; }

		public Guid AgencyId { get; }

		public string DeviceId { get; }

		public string AdminPasswordHash { get; internal set; }

		public DeviceProfile DeviceProfile { get; }

		public IList<EventTag> EventTags { get; }

		public OfficerDetails Operator { get; }

		public NetworkSettings NetworkSettings { get; }

		public Guid BasestationGuid { get; }

		public string DefaultLocale { get; }

		/// <summary>
		/// Reads "n/a" until a revision is set after construction; the provider hashes the object
		/// while this placeholder is still in place.
		/// </summary>
		public string ContentsRevision { get; internal set; } = "n/a";

		/// <summary>
		/// Stays null until the provider attaches it after the revision is computed, and remains
		/// null if building it fails.
		/// </summary>
		public AssignmentInfoBase AssignmentInfo { get; set; } = null;

		public RfidReaderConfig RfidConfig { get; set; } = null;

		public string IdentityToken { get; set; } = null;

		public CertificateSecurityConfig CertificateSecurityConfig { get; }

		public DeviceConfig(Guid id, Guid agencyId, string deviceId, string adminPasswordHash, DeviceProfile deviceProfile, NetworkSettings networkSettings, Guid basestationGuid, IList<EventTag> eventTags, OfficerDetails @operator, string defaultLocale, CertificateSecurityConfig certificateSecurityConfig)
		{
			Id = id;
			AgencyId = agencyId;
			DeviceId = deviceId;
			AdminPasswordHash = adminPasswordHash;
			DeviceProfile = deviceProfile;
			NetworkSettings = networkSettings;
			BasestationGuid = basestationGuid;
			EventTags = eventTags;
			Operator = @operator;
			DefaultLocale = defaultLocale;
			CertificateSecurityConfig = certificateSecurityConfig;
		}
	}
}
