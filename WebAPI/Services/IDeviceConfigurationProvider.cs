/*
 * Builds HTTP results for downloading a device configuration and for its status; both default to
 * PasswordVersion.V1 and take the agency and device ids in opposite orders.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Services
{
    public interface IDeviceConfigurationProvider
    {
        Task<IActionResult> DownloadDeviceConfigurationAsync(
            Guid agencyId,
            Guid deviceId,
            PasswordVersion passwordVersion = PasswordVersion.V1);

        Task<IActionResult> GetDeviceConfigurationStatusAsync(
            Guid deviceId,
            Guid agencyId,
            PasswordVersion passwordVersion = PasswordVersion.V1);
    }
}
