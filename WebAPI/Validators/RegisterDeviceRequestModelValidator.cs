/*
 * FluentValidation rules for a device registration request: the serial number, friendly name and
 * firmware version must each be non-empty and at most 50 characters long. Each property has its
 * own rule, so failures on several properties are all reported together.
 */
using System;
using Minotor.Boundary.WebAPI.Models.M500.Device;
using FluentValidation;

namespace Minotor.Boundary.WebAPI.Validators
{
    public class RegisterDeviceRequestModelValidator : AbstractValidator<RegisterDeviceRequestModel>
    {
        public RegisterDeviceRequestModelValidator()
        {
            RuleFor(x => x.SerialNumber).NotEmpty().MaximumLength(50).WithMessage("Serial Number is undefined");
            RuleFor(x => x.FriendlyName).NotEmpty().MaximumLength(50).WithMessage("Friendly Name is undefined");
            RuleFor(x => x.FirmwareVersion).NotEmpty().MaximumLength(50).WithMessage("Firmware Version is undefined");
        }
    }
}
