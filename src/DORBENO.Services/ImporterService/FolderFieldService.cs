/*
 * Returns folder field definitions grouped under integer keys. They are loaded from the repository
 * on first use and cached under "FolderFields" for three hours, using the same pattern as the
 * document field and cabinet services.
 */
using DORBENO.Importer.Abstractions.DTO;
using DORBENO.Importer.Abstractions.Services;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using Serilog;
using Microsoft.Extensions.Caching.Memory;

namespace DORBENO.Services.ImporterService
{
    public class FolderFieldService : IFolderFieldService
    {
        private readonly IFolderFieldRepository _repository;
        private readonly IMemoryCache _cache;
        private readonly ILogger _logService;
        private readonly TimeSpan _cacheExpiration = TimeSpan.FromHours(3);

        public FolderFieldService(IFolderFieldRepository repository, ILogger logService, IMemoryCache cache)
        {
            _repository = repository;
            _logService = logService;
            _cache = cache;
        }

        public async Task<Dictionary<int, List<FolderFieldDto>>> GetValidFolderFieldsAsync()
        {
            // These services each take an IMemoryCache. If they are given the same instance, only
            // the distinct key keeps their entries apart.
            var fields = await _cache.GetOrCreateAsync("FolderFields", async (cacheEntry) =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = _cacheExpiration;
                var result = await _repository.GetFolderFieldsAsync();
                // This message is logged without the LogContext property that the sibling services
                // push around their cache logs.
                _logService.Information($"Cached {result.Count} folder fields.");
                return result;
            });

            return fields ?? new Dictionary<int, List<FolderFieldDto>>();
        }
    }
}
