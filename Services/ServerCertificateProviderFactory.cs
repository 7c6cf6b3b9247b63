/*
 * Chooses a server certificate provider on the first call and returns the cached one afterwards.
 * The environment-based provider is tried first. If it throws CertificateNotFoundException, the
 * self-signed default provider is resolved from the same scope instead.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services;

public class ServerCertificateProviderFactory
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    private IServerCertificateProvider _serverCertificateProvider;

    public ServerCertificateProviderFactory(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public virtual IServerCertificateProvider Create()
    {
        if (_serverCertificateProvider is not null)
        {
            return _serverCertificateProvider;
        }

        var scope = _serviceScopeFactory.CreateScope();
        var logger = scope.ServiceProvider.GetRequiredService<ILogger<ServerCertificateProviderFactory>>();

        try
        {
            _serverCertificateProvider = scope.ServiceProvider.GetRequiredService<EnvironmentServerCertificateProvider>();
            logger.LogInformation("Successfully created custom server certificate provider -> custom certificate will be applied to SSL endpoints");
        }
        catch (CertificateNotFoundException ex)
        {
            logger.LogDebug($"Failed to create custom server certificate provider: {ex.Message} -> fallback to default one");
            _serverCertificateProvider = scope.ServiceProvider.GetRequiredService<DefaultServerCertificateProvider>();
        }

        return _serverCertificateProvider;
    }
}
