/*
 * Returns document field definitions grouped under integer keys. They are fetched from the
 * repository on first use and held in the memory cache under "DocumentFields" for three hours.
 * Within that time callers share the cached dictionary, so changing it alters what later callers
 * see.
 */
using DORBENO.Importer.Abstractions.DTO;
using DORBENO.Importer.Abstractions.Services;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using Serilog;
using Microsoft.Extensions.Caching.Memory;

namespace DORBENO.Services.ImporterService
{
    public class DocumentFieldService : IDocumentFieldService
    {
        private readonly IDocumentFieldRepository _repository;
        private readonly IMemoryCache _cache;
        private readonly ILogger _logService;
        private readonly TimeSpan _cacheExpiration = TimeSpan.FromHours(3);

        public DocumentFieldService(IDocumentFieldRepository repository, ILogger logService, IMemoryCache cache)
        {
            _repository = repository;
            _logService = logService;
            _cache = cache;
        }

        public async Task<Dictionary<int, List<DocumentFieldDto>>> GetValidDocumentFieldsAsync()
        {
            var fields = await _cache.GetOrCreateAsync("DocumentFields", async (cacheEntry) =>
            {
                // The expiry is absolute: the entry is dropped three hours after creation even if
                // it is read constantly.
                cacheEntry.AbsoluteExpirationRelativeToNow = _cacheExpiration;
                var result = await _repository.GetDocumentFieldsAsync();
                using (Serilog.Context.LogContext.PushProperty("LogContext", "DocumentFieldService"))
                {
                    _logService.Information($"Cached {result.Count} document fields.");
                }
                return result;
            });
            // A null result is replaced by an empty dictionary here, but that empty dictionary is
            // not itself cached.
            return fields ?? new Dictionary<int, List<DocumentFieldDto>>();
        }
    }
}
