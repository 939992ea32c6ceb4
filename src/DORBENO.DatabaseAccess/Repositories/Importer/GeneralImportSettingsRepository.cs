/*
 * Builds the importer's general settings from the active configuration row and the list of active
 * document type names, which are lowercased for use as allowed extensions. Unlike the
 * factory-based repositories it works on one injected context, which is handed to the base
 * repository and kept here, so the context's lifetime belongs to whoever created the repository.
 */
using DORBENO.DatabaseAccess;
using DORBENO.Importer.Abstractions.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Importer.Abstractions.OptionsSetup;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Repositories.Importer
{
    public class GeneralImportSettingsRepository : FENVOZORepository<AtimporterConfiguration>, IGeneralImportSettingsRepository
    {
        private GalveVik2015Context _fenvozoDataContext;

        public GeneralImportSettingsRepository(GalveVik2015Context context) : base(context)
        {
            _fenvozoDataContext = context;
        }

        public async Task<GeneralImportSettingsDto?> GetGeneralSettingsAsync()
        {
            // No ordering is applied, so if several configurations are active the database decides
            // which one is returned.
            var config = await _fenvozoDataContext.AtimporterConfigurations
                                            .FirstOrDefaultAsync(c => c.IsActive);

            var extensions = await _fenvozoDataContext.AtimportDocumentTypes
                .Where(t => t.IsActive)
                .Select(t => t.TypeName.ToLower())
                .ToListAsync();


            // The type query above has already run; with no active configuration the caller gets
            // null rather than partial settings.
            if(config == null)
            {
                return null;
            }




            // CleanupIntervalHours is derived from the archive cleanup days, e.g. 7 days gives 168
            // hours, while CopyLife keeps the same value in days.
            return new GeneralImportSettingsDto
            {
                ImportDirs = config.DocumentPath,
                LogDir = config.LogPath,
                AllowedExtensions = extensions,
                PauseTimeMinutes = config.LoopPauseMinutes,
                CopyLocation = config.ArchivePath,
                CopyErrorLocation = config.ErrorPath,
                CopyLife = config.CleanArchiveIntervalDays,
                LogDays = config.LogRetentionDays,
                LogSize = config.LogFileMaxSizeMb,
                CpuUsageInPercent = config.CpuUsagePercentLimit,
                MaxPdfSizeMB = config.MaxPdfsizeMb,
                CleanupIntervalHours = config.CleanArchiveIntervalDays * 24
            };
           



        }








    }
}
