/*
 * Supplies the map from cabinet name to cabinet id used by importer code. The map is loaded once
 * from the repository into the memory cache under "CabinetData" and kept for three hours, and
 * later calls are served from the cache. Name lookups read the same cached map.
 */
using Microsoft.Extensions.Caching.Memory;
using DORBENO.Importer.Abstractions.Services;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using Serilog;

namespace DORBENO.Services.ImporterService
{
    public class DocumentCabinetService : IDocumentCabinetService
    {
        private readonly ILogger _logService;
        private readonly IMemoryCache _cache;
        private readonly IDocumentCabinetRepository _cabinetRepository;
        private readonly TimeSpan _cacheExpiration = TimeSpan.FromHours(3);

        public DocumentCabinetService(ILogger logService, IMemoryCache cache, IDocumentCabinetRepository cabinetRepository)
        {
            _logService = logService;
            _cache = cache;
            _cabinetRepository = cabinetRepository;
        }

        public async Task<Dictionary<string, int>> GetCabinetDataAsync()
        {
            // The factory runs only on a cache miss. The entry expires three hours after it was
            // created regardless of how often it is read, so cabinets added in the database show
            // up only after that.
            var cabinets = await _cache.GetOrCreateAsync("CabinetData", async (cacheEntry) =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = _cacheExpiration;
                var result = await _cabinetRepository.GetCabinetDataAsync();
                using (Serilog.Context.LogContext.PushProperty("LogContext", "DocumentCabinetService"))
                {
                    _logService.Information($"Cached {result.Count} document cabinets.");
                }
                return result;
            });
            return cabinets ?? new Dictionary<string, int>();
        }

        public async Task<int> GetCabinetIdByNameAsync(string cabinetName)
        {
            var cabinets = await GetCabinetDataAsync();
            // Unknown names fall back to id 1 rather than failing. Matching follows the comparer
            // of the dictionary the repository returned.
            return cabinets.TryGetValue(cabinetName, out var cabinetId) ? cabinetId : 1;
        }
    }
}
