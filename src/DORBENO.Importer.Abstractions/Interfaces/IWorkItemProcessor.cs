/*
 * Work item processing contract: a synchronous pass over a process folder's files against
 * ProcessDto entries, and an asynchronous pass over one work item subfolder using nested string
 * dictionaries of XML data.
 */
using DORBENO.Core.DTO;

namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IWorkItemProcessor
{
    void ProcessingFolderFiles(string processFolderPath, List<ProcessDto> processInfo, CancellationToken stoppingToken);
    Task ProcessWorkItemSubfolder(string workItemFolder, Dictionary<string, Dictionary<string, string>> processXmlData, CancellationToken stoppingToken);
}
