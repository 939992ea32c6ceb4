/*
 * Holds the current GeneralImportSettingsDto, read through Settings and replaced through Set.
 */
using DORBENO.Importer.Abstractions.OptionsSetup;

namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IGeneralImportSettingsProvider
{
    GeneralImportSettingsDto Settings { get; }
    void Set(GeneralImportSettingsDto settings);
}
