/*
 * Maps the application's record classes onto snake_case relational tables with Entity Framework
 * Core. When EF builds the model it calls OnModelCreating, which hands the one shared ModelBuilder
 * to a static helper per entity group. Each helper sets a table name, composite keys and
 * relationships, and owned collections stored in their own child tables. The remaining simple
 * entities only get a table name, and the rest of their mapping comes from EF conventions. The
 * helpers share no state beyond the builder, but fluent settings add up, so a later call on the
 * same aspect overrides an earlier one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Data.Repositories
{
    /// <summary>
    /// Exposes one DbSet per aggregate root. RolePermissionRecord and AttachedFileRecord have no
    /// DbSet here and enter the model only through the configuration below and the navigations that
    /// reach them.
    /// </summary>
    public class PssDbContext : DbContext
    {
        /// <summary>
        /// Provider, connection and other options come entirely from the injected options; nothing
        /// here picks a database.
        /// </summary>
        public PssDbContext(DbContextOptions<PssDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// Rows of this set appear on both sides of the UserPrincipals join, so one row can be
        /// linked to other rows of the same table.
        /// </summary>
        public DbSet<UserOrGroupRecord> UsersOrGroups { get; set; }
        public DbSet<UserPrincipalRecord> UserPrincipals { get; set; }
        public DbSet<RoleRecord> Roles { get; set; }
        public DbSet<UserRoleRecord> UserRoles { get; set; }
        public DbSet<DeviceRecord> Devices { get; set; }
        public DbSet<DeviceProfileRecord> DeviceProfiles { get; set; }
        public DbSet<WifiProfileRecord> WifiProfiles { get; set; }
        public DbSet<VehicleNetworkProfileRecord> VehicleNetworkProfiles { get; set; }
        public DbSet<SettingsRecord> Settings { get; set; }
        public DbSet<BasestationRecord> Basestations { get; set; }
        public DbSet<CustomFieldRecord> CustomFields { get; set; }
        public DbSet<DeviceImageRecord> DeviceImages { get; set; }
        public DbSet<OfficerPreferencesRecord> OfficerPreferences { get; set; }
        public DbSet<StoredCertificateRecord> Certificates { get; set; }
        public DbSet<StoredCertificateTypeMappingRecord> CertificateTypes { get; set; }
        public DbSet<DeviceParIdentityRecord> DeviceParIdentity { get; set; }

        /// <summary>
        /// Runs when EF first builds the model, not per query, so changes here alter the schema EF
        /// expects and usually need a matching migration.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            ConfigureUserOrGroupRecord(modelBuilder);
            ConfigureUserPrincipalRecord(modelBuilder);
            ConfigureRoleRecord(modelBuilder);
            ConfigureUserRoleRecord(modelBuilder);
            ConfigureRolePermissionRecord(modelBuilder);
            ConfigureDeviceRecord(modelBuilder);
            ConfigureDeviceImageRecord(modelBuilder);
            ConfigureOfficerPreferencesRecord(modelBuilder);
            ConfigureWifiProfileRecord(modelBuilder);
            ConfigureStoredCertificateRecord(modelBuilder);
            ConfigureVehicleNetworkProfile(modelBuilder);

            // These entities get only a table name; keys, columns and any relationships come from
            // EF conventions.
            modelBuilder.Entity<DeviceProfileRecord>()
                .ToTable("device_profile");

            modelBuilder.Entity<SettingsRecord>()
                .ToTable("settings");

            modelBuilder.Entity<BasestationRecord>()
                .ToTable("basestation");

            modelBuilder.Entity<CustomFieldRecord>()
                .ToTable("custom_field");

            // This names the same table as ConfigureDeviceImageRecord, which runs earlier; because
            // it runs later, this value wins if the two ever differ.
            modelBuilder.Entity<DeviceImageRecord>()
                .ToTable("device_image");

            // Mapped without a DbSet, this entity is reached through
            // DeviceImageRecord.AttachedFile and its foreign key AttachedFileId.
            modelBuilder.Entity<AttachedFileRecord>()
                .ToTable("attached_file");

            modelBuilder.Entity<DeviceParIdentityRecord>()
                .ToTable("device_par_identity");
        }

        /// <summary>
        /// Both sides of each relationship are also configured in the helpers below with the same
        /// foreign keys, so EF resolves them to one relationship per key.
        /// </summary>
        private static void ConfigureUserOrGroupRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<UserOrGroupRecord>()
                .ToTable("pss_user");

            // UserPrincipalRecord rows whose UserId points at this row; the inverse side adds the
            // User navigation.
            entityTypeBuilder
                .HasMany(x => x.Users)
                .WithOne()
                .HasForeignKey(x => x.UserId);

            // The same join type seen from the other end: rows whose PrincipalId points at this
            // row.
            entityTypeBuilder
                .HasMany(x => x.Principals)
                .WithOne()
                .HasForeignKey(x => x.PrincipalId);

            entityTypeBuilder
                .HasMany(x => x.Roles)
                .WithOne()
                .HasForeignKey(x => x.UserId);

            // No foreign key is named here; OfficerPreferencesRecord is keyed on UserId alone, so
            // a user has at most one preferences row.
            entityTypeBuilder
                .HasOne(x => x.OfficerPreferences)
                .WithOne(x => x.User);

            ConfigureUserWifiNetworks(entityTypeBuilder);
            ConfigureUserRfIds( entityTypeBuilder);
        }

        /// <summary>
        /// Owned entries have no identity outside their user and live in their own table, keyed by
        /// the owner's id plus Index.
        /// </summary>
        private static void ConfigureUserWifiNetworks(EntityTypeBuilder<UserOrGroupRecord> userOrGroupRecordBuilder)
        {
            var entityTypeBuilder = userOrGroupRecordBuilder
                .OwnsMany(x => x.WifiNetworks)
                .ToTable("pss_user_wifi_networks");

            // With the key (UserId, Index), one user cannot hold two entries with the same Index,
            // while different users may reuse it. For example, user 7 can have indexes 0 and 1,
            // and user 8 can also have index 0.
            entityTypeBuilder
                .HasKey(x => new
                {
                    x.UserId,
                    x.Index
                });

            entityTypeBuilder
                .HasOne(x => x.UserOrGroup)
                .WithMany(x => x.WifiNetworks)
                .HasForeignKey(x => x.UserId);

            // The owned value objects below are stored as extra columns in pss_user_wifi_networks,
            // not in a table of their own, under the explicit column names given.
            entityTypeBuilder
                .OwnsOne(x => x.StaticIpAddressConfig, y =>
                {
                    y.Property(z => z.Ip).HasColumnName("ip");
                    y.Property(z => z.Mask).HasColumnName("mask");
                    y.Property(z => z.Gateway).HasColumnName("gateway");
                    y.Property(z => z.DnsServer1).HasColumnName("dns_server1");
                    y.Property(z => z.DnsServer2).HasColumnName("dns_server2");
                });

            // The column names match those used for wifi_profile_network, but they sit in a
            // different table.
            entityTypeBuilder
                .OwnsOne(p => p.Network, cb =>
                {
                    cb.Property(w => w.Ssid).HasColumnName("ssid");
                    cb.Property(w => w.Security).HasColumnName("security");
                    cb.Property(w => w.AuthIdentity).HasColumnName("auth_identity");
                    cb.Property(w => w.KeyType).HasColumnName("key_type");
                    cb.Property(w => w.KeyText).HasColumnName("key_text");
                });
        }

        /// <summary>
        /// Unlike the wifi networks, the key includes the RFID value itself, so a given id can
        /// appear once per user. The same id under two users is not blocked by this key.
        /// </summary>
        private static void ConfigureUserRfIds(EntityTypeBuilder<UserOrGroupRecord> userOrGroupRecordBuilder)
        {
            var entityTypeBuilder = userOrGroupRecordBuilder
                .OwnsMany(x => x.RfidIds)
                .ToTable("pss_user_rfid_id");

            entityTypeBuilder.HasKey(x => new
            {
                x.UserId,
                x.RfidId
            });

            entityTypeBuilder
                .HasOne(x=>x.UserOrGroup)
                .WithMany(x => x.RfidIds)
                .HasForeignKey(x=>x.UserId);
        }

        /// <summary>
        /// Join table linking two UserOrGroupRecord rows; the composite key allows each (user,
        /// principal) pair only once.
        /// </summary>
        private static void ConfigureUserPrincipalRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<UserPrincipalRecord>()
                .ToTable("pss_user_principals");

            entityTypeBuilder.HasKey(x => new
            {
                x.UserId,
                x.PrincipalId
            });

            entityTypeBuilder
                .HasOne(x => x.User)
                .WithMany(x => x.Users)
                .HasForeignKey(x => x.UserId);

            entityTypeBuilder
                .HasOne(x => x.Principal)
                .WithMany(x => x.Principals)
                .HasForeignKey(x => x.PrincipalId);
        }

        /// <summary>
        /// Both collections use RoleId as the foreign key on their own child tables.
        /// </summary>
        private static void ConfigureRoleRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<RoleRecord>()
                .ToTable("pss_role");

            entityTypeBuilder
                .HasMany(x => x.Users)
                .WithOne(x => x.Role)
                .HasForeignKey(x => x.RoleId);

            entityTypeBuilder
                .HasMany(x=>x.Permissions)
                .WithOne(x=>x.Role)
                .HasForeignKey(x=>x.RoleId);

        }

        /// <summary>
        /// Many-to-many between users and roles with an explicit join entity; the composite key
        /// prevents assigning the same role to a user twice.
        /// </summary>
        private static void ConfigureUserRoleRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<UserRoleRecord>()
                .ToTable("pss_user_roles");

            entityTypeBuilder.HasKey(x => new
            {
                x.UserId,
                x.RoleId
            });

            entityTypeBuilder
                .HasOne(x => x.User)
                .WithMany(x => x.Roles)
                .HasForeignKey(x => x.UserId);

            entityTypeBuilder
                .HasOne(x => x.Role)
                .WithMany(x => x.Users)
                .HasForeignKey(x => x.RoleId);
        }

        /// <summary>
        /// Each role lists a permission at most once, because the permission value is part of the
        /// key.
        /// </summary>
        private static void ConfigureRolePermissionRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<RolePermissionRecord>()
                .ToTable("pss_role_permission");

            entityTypeBuilder
                .HasKey(x => new
                {
                    x.RoleId,
                    x.Permission
                });

            entityTypeBuilder
                .HasOne(x => x.Role)
                .WithMany(x => x.Permissions)
                .HasForeignKey(x => x.RoleId);
        }

        /// <summary>
        /// Every reference uses WithMany() with no inverse collection, so profiles, operators,
        /// owners and upgrade targets do not navigate back to their devices. Whether each link is
        /// required depends on the nullability of its foreign key property.
        /// </summary>
        private static void ConfigureDeviceRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<DeviceRecord>()
                .ToTable("device");

            entityTypeBuilder
                .HasOne(x => x.DeviceProfile)
                .WithMany()
                .HasForeignKey(x => x.DeviceProfileId);

            entityTypeBuilder
                .HasOne(x => x.VehicleNetworkProfile)
                .WithMany()
                .HasForeignKey(x => x.VehicleNetworkProfileId);

            entityTypeBuilder
                .HasOne(x => x.AssignedOperator)
                .WithMany()
                .HasForeignKey(x => x.AssignedOperatorId);

            entityTypeBuilder
                .HasOne(x => x.DefaultOwner)
                .WithMany()
                .HasForeignKey(x => x.DefaultOwnerId);

            entityTypeBuilder
                .HasOne(x => x.WifiProfile)
                .WithMany()
                .HasForeignKey(x => x.WifiProfileId);
            
            entityTypeBuilder
                .HasOne(x => x.FirmwareAutoUpgradeTarget)
                .WithMany()
                .HasForeignKey(x => x.FirmwareAutoUpgradeTargetId);
        }

        /// <summary>
        /// Any number of device images may point at the same attached file.
        /// </summary>
        private static void ConfigureDeviceImageRecord(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DeviceImageRecord>()
                .ToTable("device_image")
                .HasOne(x=>x.AttachedFile)
                .WithMany()
                .HasForeignKey(x => x.AttachedFileId);
        }

        /// <summary>
        /// The key consists only of UserId, so the preferences row shares its identity with its
        /// user rather than having its own id.
        /// </summary>
        private static void ConfigureOfficerPreferencesRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<OfficerPreferencesRecord>()
                .ToTable("officer_preferences");

            entityTypeBuilder
                .HasKey(x => new
                {
                    x.UserId
                });

            entityTypeBuilder
                .HasOne(x => x.User)
                .WithOne(x => x.OfficerPreferences);
        }

        /// <summary>
        /// After OwnsMany the variable holds the builder for the owned Networks collection, not for
        /// WifiProfileRecord, so every call below configures wifi_profile_network.
        /// </summary>
        private static void ConfigureWifiProfileRecord(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<WifiProfileRecord>()
                .ToTable("wifi_profile")
                .OwnsMany(x => x.Networks)
                .ToTable("wifi_profile_network");

            // Networks are identified within their profile by Index, with the same rule as the
            // user wifi networks.
            entityTypeBuilder
                .HasKey(x => new
                {
                    x.WifiProfileId,
                    x.Index
                });

            entityTypeBuilder
                .HasOne(x => x.WifiProfile)
                .WithMany(x => x.Networks)
                .HasForeignKey(x => x.WifiProfileId);


            // The behaviour flags are columns of each network row, so they can differ per network
            // within one profile.
            entityTypeBuilder
                .OwnsOne(x => x.Behaviour, y =>
            {
                y.Property(z => z.StreamingEnabled).HasColumnName("streaming_enabled");
                y.Property(z => z.UploadEnabled).HasColumnName("upload_enabled");
                y.Property(z => z.DockingAllowed).HasColumnName("docking_allowed");
            });
            entityTypeBuilder
                .OwnsOne(p => p.Network, cb =>
                {
                    cb.Property(w => w.Ssid).HasColumnName("ssid");
                    cb.Property(w => w.Security).HasColumnName("security");
                    cb.Property(w => w.AuthIdentity).HasColumnName("auth_identity");
                    cb.Property(w => w.KeyType).HasColumnName("key_type");
                    cb.Property(w => w.KeyText).HasColumnName("key_text");
                });
        }

        /// <summary>
        /// Two owned collections, each in its own child table keyed by the profile id plus an
        /// in-profile discriminator.
        /// </summary>
        private static void ConfigureVehicleNetworkProfile(ModelBuilder modelBuilder)
        {
            var entityTypeBuilder = modelBuilder.Entity<VehicleNetworkProfileRecord>()
                .ToTable("vehicle_network_profile");

            var vehicleWifiNetworkRecordOwnedNavigationBuilder = entityTypeBuilder
                .OwnsMany(x=>x.Networks)
                .ToTable("vehicle_network_profile_wifi_network");

            vehicleWifiNetworkRecordOwnedNavigationBuilder
                .HasKey(x => new
                {
                    x.VehicleNetworkProfileId,
                    x.Index
                });

            vehicleWifiNetworkRecordOwnedNavigationBuilder
                .HasOne(x => x.VehicleNetworkProfile)
                .WithMany(x => x.Networks)
                .HasForeignKey(x => x.VehicleNetworkProfileId);

            var vehicleIpCameraRecordOwnedNavigationBuilder = entityTypeBuilder
                .OwnsMany(x => x.IpCameras)
                .ToTable("vehicle_network_profile_ip_camera");

            // The key has three parts, so one ordinal number can repeat across device types within
            // a profile. For example, ordinal 1 can be stored for two different DeviceType values,
            // but a second row with ordinal 1 and the same DeviceType violates the key.
            vehicleIpCameraRecordOwnedNavigationBuilder.HasKey(x => new
            {
                x.VehicleNetworkProfileId,
                x.OrdinalNumber,
                x.DeviceType
            });

            vehicleIpCameraRecordOwnedNavigationBuilder
                .HasOne(x=>x.VehicleNetworkProfile)
                .WithMany(x=>x.IpCameras)
                .HasForeignKey(x=>x.VehicleNetworkProfileId);
        }

        /// <summary>
        /// Types are stored in a separate mapping table rather than as a column, so one certificate
        /// can carry several types.
        /// </summary>
        private static void ConfigureStoredCertificateRecord(ModelBuilder modelBuilder)
        {
            // With the key (CertificateId, Type), each type is recorded at most once per
            // certificate.
            modelBuilder.Entity<StoredCertificateTypeMappingRecord>()
                .ToTable("certificate_type_mapping")
                .HasKey(x => new
                {
                    x.CertificateId,
                    x.Type
                });

            // The mapping row's Certificate navigation is the inverse, so CertificateId is the
            // only link column.
            modelBuilder.Entity<StoredCertificateRecord>()
                .ToTable("certificate")
                .HasMany(x => x.CertificateTypes)
                .WithOne(x => x.Certificate)
                .HasForeignKey(x => x.CertificateId);
        }
    }
}
