/*
 * Stand-in for the maker's framework cache registration, which can't be had: it adds an in-memory cache.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.Framework.Services.Cache
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterCacheComponents(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddMemoryCache();
        }
    }
}
