/*
 * FluentValidation rules for a location report: GeoLocation must be present, and the coordinate
 * rules run only when it is.
 */
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
using FluentValidation;

namespace Minotor.Boundary.WebAPI.Validators.EMAPI
{
    /// <summary>
    /// A location report must carry a location with coordinates in range.
    /// </summary>
    public class CreateGeoLocationRequestModelValidator : AbstractValidator<CreateGeoLocationRequestModel>
    {
        public CreateGeoLocationRequestModelValidator()
        {
            RuleFor(x => x.GeoLocation).NotNull().WithMessage("Geo Location is undefined");
            // The guard keeps the coordinate rules from reading through a null GeoLocation.
            When(x => x.GeoLocation != null, () =>
            {
                // Bounds are inclusive: latitude 90 and longitude -180 pass, while latitude 90.1
                // fails.
                RuleFor(x => x.GeoLocation.Latitude).InclusiveBetween(-90, 90).WithMessage("Latitude is out of range");
                RuleFor(x => x.GeoLocation.Longitude).InclusiveBetween(-180, 180).WithMessage("Longitude is out of range");
            });
        }
    }
}
