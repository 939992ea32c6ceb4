/*
 * Provides process definitions to the importer in two ways. One is a cached dictionary of all
 * processes grouped by name; the other is a direct repository lookup by name and optional version
 * that bypasses the cache. The cached map is built on first use through
 * FetchProcessesFromDatabase, kept for three hours under "ValidProcesses", and keyed
 * case-insensitively. Both paths log failures with a LogContext property and rethrow, so callers
 * still receive the original exception.
 */
using DORBENO.Importer.Abstractions.Services;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.Core.DTO;
using Microsoft.Extensions.Caching.Memory;
using Serilog;

namespace DORBENO.Services.ImporterService
{
    public class ProcessService : IProcessService
    {
        private readonly IProcessRepository _processRepository;
        private readonly IMemoryCache _cache;
        private readonly ILogger _logService;
        private readonly TimeSpan _cacheExpiration = TimeSpan.FromHours(3);

        public ProcessService(IProcessRepository processRepository, ILogger logService, IMemoryCache cache)
        {
            _processRepository = processRepository;
            _logService = logService;
            _cache = cache;
        }

        public async Task<Dictionary<string, List<ProcessDto>>> GetValidProcessesAsync()
        {
            var processes = await _cache.GetOrCreateAsync("ValidProcesses", async (cacheEntry) =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = _cacheExpiration;

                var allProcesses = await FetchProcessesFromDatabase();

                // Processes with blank names are dropped, and the rest are grouped ignoring case.
                // For example, "Intake" and "INTAKE" share one list keyed by whichever spelling
                // came first, and lookups on the finished dictionary also ignore case.
                return allProcesses
                    .Where(p => !string.IsNullOrWhiteSpace(p.ProcessName))
                    .GroupBy(p => p.ProcessName, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);
            });

            // The fallback dictionary uses the default case-sensitive comparer, unlike the cached
            // one.
            return processes ?? new Dictionary<string, List<ProcessDto>>();
        }

        /// <summary>
        /// A null version is passed straight to the repository. A lookup that finds nothing is
        /// logged as a warning and returned as null rather than thrown.
        /// </summary>
        public async Task<ProcessDto?> GetProcessByNameAndVersionAsync(string processName, int? version = null)
        {
            try
            {
                var process = await _processRepository.GetProcessByNameAndVersionAsync(processName, version);

                if (process == null)
                {
                    using (Serilog.Context.LogContext.PushProperty("LogContext", "ProcessService"))
                    {
                        _logService.Warning("No process found with name {ProcessName} and version {Version}",
                            processName, version);
                    }
                }

                return process;
            }
            catch (Exception ex)
            {
                using (Serilog.Context.LogContext.PushProperty("LogContext", "GetProcessByNameAndVersionAsync"))
                {
                    _logService.Error(ex, "Error retrieving process {ProcessName} version {Version}",
                        processName, version);
                }
                throw;
            }
        }

        /// <summary>
        /// Runs inside the cache factory. Its exception is logged here and rethrown out of
        /// GetValidProcessesAsync.
        /// </summary>
        private async Task<List<ProcessDto>> FetchProcessesFromDatabase()
        {
            try
            {
                var processes = await _processRepository.GetProcessesAsync();
                using (Serilog.Context.LogContext.PushProperty("LogContext", "ProcessService"))
                {
                    _logService.Information($"Retrieved {processes.Count} processes from database.");
                }
                return processes;
            }
            catch (Exception ex)
            {
                LogRetrievalError(ex);
                throw;
            }
        }

        private void LogRetrievalError(Exception ex)
        {
            using (Serilog.Context.LogContext.PushProperty("LogContext", "ProcessService"))
            {
                _logService.Error(ex, "Error retrieving processes from repository.");
            }
        }
    }
}
