/*
 * Rejects a registration that lacks a serial number or a device configuration id, or whose serial
 * number exceeds 50 characters.
 */
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
using FluentValidation;

namespace Minotor.Boundary.WebAPI.Validators.EMAPI
{
    public class RegisterDeviceRequestModelValidator : AbstractValidator<RegisterDeviceRequestModel>
    {
        public RegisterDeviceRequestModelValidator()
        {
            // NotEmpty also fails a whitespace-only serial; a 51-character serial fails the length
            // rule instead.
            RuleFor(x => x.SerialNumber).NotEmpty().WithMessage("Serial Number is undefined")
                .MaximumLength(50).WithMessage("Serial Number is longer than 50 characters");
            RuleFor(x => x.DeviceConfigurationId).NotEmpty().WithMessage("Device Configuration Id is undefined");
        }
    }
}
