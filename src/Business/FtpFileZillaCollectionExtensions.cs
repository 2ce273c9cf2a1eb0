/*
 * Registers the FTP provider with dependency injection. It first adds cache components, then binds
 * the "FileZillaSettings" configuration section to a settings object and exposes the provider as
 * IFtpProvider.
 */
using GALREVAN.FtpService.Business.Config;
using GALREVAN.FtpService.StorageProvider.FileZilla;
using GALREVAN.FtpService.StorageProviders;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Services.Cache;

namespace GALREVAN.FtpService.Business
{
    public static class FtpFileZillaCollectionExtensions
    {
        public static IServiceCollection RegisterFileZillaFtpProviderComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.RegisterCacheComponents(configuration);
            var fileZillaSettings = configuration.GetSection("FileZillaSettings").Get<FileZillaSettings>();
            // The settings are bound only once, here, so every transient provider receives this
            // same instance.
            services.AddSingleton(typeof(FileZillaSettings), fileZillaSettings);
            services.AddTransient<IFtpProvider, FileZillaFtpProvider>();
            return services;
        }
    }
}
