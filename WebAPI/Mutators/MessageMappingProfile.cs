using System;
using System.Globalization;
using AutoMapper;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class MessageMappingProfile : Profile
    {
        /// <summary>
        /// T and Z are copied into the text as literal characters, and seven fraction digits keep
        /// full tick precision.
        /// </summary>
        public const string DefaultDateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffffZ";

        public MessageMappingProfile()
        {
            // Runs while the base constructor executes, so overrides must not depend on state set
            // in derived constructors.
            Init();
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
        }
      
        protected virtual void Init()
        {
            CreateMap<DateTime, string>()
                .ConstructUsing(src => src.ToString(DefaultDateTimeFormat, CultureInfo.InvariantCulture));

            // Parsing uses the invariant culture, so it does not vary with the server's regional
            // settings, and keeps a time given in UTC (or with an offset) in UTC.
            CreateMap<string, DateTime>()
                .ConstructUsing(src => DateTime.Parse(src, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal));
        }
    }
}
