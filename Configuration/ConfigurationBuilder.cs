/*
 * Creates a fresh Configuration on each Build and binds the whole IConfiguration onto it. Later
 * configuration changes therefore need another Build call.
 */
using Microsoft.Extensions.Configuration;

namespace Minotor.Boundary.Configuration
{
    public class ConfigurationBuilder
    {
        private readonly IConfiguration _configuration;

        public ConfigurationBuilder(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Configuration Build()
        {
            var configuration = new Configuration();
            _configuration.Bind(configuration);
            return configuration;
        }
    }
}
