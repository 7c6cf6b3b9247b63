using System;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public class FirmwareMutator : IFirmwareMutator
    {
        /// <summary>
        /// The image id is GUID text; it becomes the firmware id that the download route binds.
        /// </summary>
        public FirmwareDetails Convert(DeviceImageRecord source)
        {
            return new FirmwareDetails(Guid.Parse(source.ImageId), ConvertToDeviceType(source.ImageType), source.ImageVersion);
        }

        /// <summary>
        /// Device kinds that share firmware share an image type; kinds without WG firmware map to Unknown.
        /// </summary>
        public DeviceImageType Convert(DeviceType source)
        {
            switch (source)
            {
                case DeviceType.m500:
                case DeviceType.m500WP:
                    return DeviceImageType.M500;
                case DeviceType.m500e:
                case DeviceType.M500Ecam:
                    return DeviceImageType.M500E;
                case DeviceType.v700:
                case DeviceType.v300:
                    return DeviceImageType.V700;
                case DeviceType.svx:
                    return DeviceImageType.Svx;
                default:
                    return DeviceImageType.Unknown;
            }
        }

        private static DeviceType ConvertToDeviceType(DeviceImageType source)
        {
            switch (source)
            {
                case DeviceImageType.M500:
                    return DeviceType.m500;
                case DeviceImageType.M500E:
                    return DeviceType.m500e;
                case DeviceImageType.V700:
                    return DeviceType.v700;
                case DeviceImageType.Svx:
                    return DeviceType.svx;
                default:
                    return DeviceType.Unknown;
            }
        }
    }
}
