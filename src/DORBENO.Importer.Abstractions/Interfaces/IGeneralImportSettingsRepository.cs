/*
 * Asynchronous source contract for loading GeneralImportSettingsDto.
 */
using DORBENO.Importer.Abstractions.OptionsSetup;

namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IGeneralImportSettingsRepository
{
    Task<GeneralImportSettingsDto> GetGeneralSettingsAsync();
}
