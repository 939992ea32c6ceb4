/*
 * Reads process definitions over a connection the caller passes in: the trigger definitions of an
 * event, and the export and convert definitions of templates. Each method runs one SELECT, fills a
 * DataSet through SqlDataAdapter and maps the first table's rows to model objects. Along the way,
 * ids are cast to enums and database nulls are turned into defaults. The trigger query filters
 * through parameters, while the template queries write the id list into their IN clause. Only the
 * convert query runs inside the caller's transaction.
 */
using DORBENO.Core.Enums;
using DORBENO.Server.Enums;
using DORBENO.Server.Models.DocumentConversion;
using DORBENO.Server.Models.Export;
using DORBENO.Server.Models.TriggerActionModels;
using Microsoft.Data.SqlClient;
using System.Data;

namespace DORBENO.Server.DataAccess;

/// <summary>
/// Static and stateless: each method builds its own command, so the methods can be called in any
/// order.
/// </summary>
public static class DefinitionRepository
{
    /// <summary>
    /// Gets the trigger definitions of the enabled trigger templates of an event, in their order; only those of a hook when given.
    /// </summary>
    internal static List<ATTriggerDefinition> GetTriggerDefinitions(SqlConnection connection, int eventId, ATTriggerHook? hook = null)
    {
        // Only enabled event-template links are read, and a template with several trigger
        // definitions gives one row for each. The hook filter and its parameter are added together
        // only when a hook is given, so without one the triggers of every hook come back.
        var selectTriggerDefinitions = @"SELECT etd.Id, etd.ProcessId, etd.TemplateId, t.Name AS TemplateName, etd.TriggerName, ett.[Order],
                    etd.HookId, etd.ActionId, etd.Description, etd.TriggerAction
              FROM ATEventTriggerTemplate ett
              JOIN ATEventTriggerDefinition etd ON etd.TemplateId = ett.TemplateId
              JOIN ATTemplates t ON t.Id = ett.TemplateId
              WHERE ett.EventId = @eventId AND ett.Enabled = @enabled"
            + (hook.HasValue ? " AND etd.HookId = @hookId" : "")
            + " ORDER BY ett.[Order], etd.Id";

        var command = new SqlCommand(selectTriggerDefinitions, connection);
        command.Parameters.AddWithValue("@eventId", eventId);
        command.Parameters.AddWithValue("@enabled", true);
        if (hook.HasValue)
            command.Parameters.AddWithValue("@hookId", (int)hook.Value);

        var dataSet = new DataSet();
        // Fill opens the connection when it is closed and closes it again afterwards; a connection
        // that was already open is left open.
        new SqlDataAdapter(command).Fill(dataSet);

        // The list keeps the query's order of link Order, then definition Id. Hook and Action are
        // cast from their ids without a range check, so an id with no enum member gives an unnamed
        // enum value.
        return dataSet.Tables[0].Rows.Cast<DataRow>().Select(row => new ATTriggerDefinition
        {
            Id = Convert.ToInt32(row["Id"]),
            ProcessId = Convert.ToInt32(row["ProcessId"]),
            TemplateId = Convert.ToInt32(row["TemplateId"]),
            TemplateName = row["TemplateName"].ToString(),
            TriggerName = row["TriggerName"].ToString(),
            Order = Convert.ToInt32(row["Order"]),
            Hook = (ATTriggerHook)Convert.ToInt32(row["HookId"]),
            Action = (ATTriggerAction)Convert.ToInt32(row["ActionId"]),
            Description = row["Description"].ToString(),
            TriggerAction = row["TriggerAction"].ToString()
        }).ToList();
    }

    /// <summary>
    /// Gets the export definitions of the templates, with their done flag file name and file format.
    /// </summary>
    internal static List<ATExportDefinition> GetExportDefinitions(SqlConnection connection, List<int> templateIds)
    {
        // Both lookups are LEFT JOINs, so a definition without a done flag or file format still
        // comes back, with those names null. The ids are written into the IN clause as numbers:
        // [4, 9] gives IN (4, 9).
        var selectExportDefinitions = @"SELECT ed.Id, ed.ProcessId, ed.TemplateId, ed.ExportFileFormatId, f.Name AS DoneFlag, dt.TypeName AS ExportFileFormat
              FROM ATExportDefinition ed
              LEFT JOIN ATExportFlagTxt f ON f.Id = ed.DoneFlagId
              LEFT JOIN ATImportDocumentType dt ON dt.Id = ed.ExportFileFormatId
              WHERE ed.TemplateId IN (" + string.Join(", ", templateIds) + ")";

        var dataSet = new DataSet();
        new SqlDataAdapter(new SqlCommand(selectExportDefinitions, connection)).Fill(dataSet);

        // ExportFileFormatId becomes 0 when the column is null, and the two joined names become
        // null through their as-string casts.
        return dataSet.Tables[0].Rows.Cast<DataRow>().Select(row => new ATExportDefinition
        {
            Id = Convert.ToInt32(row["Id"]),
            ProcessId = Convert.ToInt32(row["ProcessId"]),
            TemplateId = Convert.ToInt32(row["TemplateId"]),
            ExportFileFormatId = row["ExportFileFormatId"] == DBNull.Value ? 0 : Convert.ToInt32(row["ExportFileFormatId"]),
            DoneFlag = row["DoneFlag"] as string,
            ExportFileFormat = row["ExportFileFormat"] as string
        }).ToList();
    }

    /// <summary>
    /// Gets the convert definitions of the templates, in the order of the templates given.
    /// </summary>
    internal static List<ATConvertDefinition> GetConvertDefinitionsOrdered(SqlConnection connection, List<int> templateIds, SqlTransaction transaction)
    {
        // Three LEFT JOINs give the source and export type names and the barcode font name, each
        // null when its id matches no row. The query spells the column ProcessID, and the mapping
        // reads it by that same name.
        var selectConvertDefinitions = @"SELECT cd.Id, cd.ProcessID, cd.TemplateId, sdt.TypeName AS SourceDocType, edt.TypeName AS ExportDocType,
                    cd.MergeDocs, cd.MergeOrderId, cd.CoverSheet, cd.Barcodes, cd.BarcodesFontId, bf.Name AS BarcodeFontName, cd.ReplaceDocument
              FROM ATConvertDefinition cd
              LEFT JOIN ATImportDocumentType sdt ON sdt.Id = cd.SourceDocTypeId
              LEFT JOIN ATImportDocumentType edt ON edt.Id = cd.ExportDocTypeId
              LEFT JOIN ATBarcodeFont bf ON bf.Id = cd.BarcodesFontId
              WHERE cd.TemplateId IN (" + string.Join(", ", templateIds) + ")";

        var dataSet = new DataSet();
        // Unlike the other two queries, this command takes the caller's transaction, which
        // SqlClient requires when the connection has one pending.
        new SqlDataAdapter(new SqlCommand(selectConvertDefinitions, connection, transaction)).Fill(dataSet);

        // Null flags read as false, a null merge order as the enum's default, and a null font id
        // as no font. The result is sorted by the position of each definition's template in
        // templateIds, then by Id. For templateIds [7, 3], template 7's definitions come first,
        // then template 3's, each group in ascending Id.
        return dataSet.Tables[0].Rows.Cast<DataRow>().Select(row => new ATConvertDefinition
        {
            Id = Convert.ToInt32(row["Id"]),
            ProcessId = Convert.ToInt32(row["ProcessID"]),
            TemplateId = Convert.ToInt32(row["TemplateId"]),
            SourceDocType = row["SourceDocType"] as string,
            ExportDocType = row["ExportDocType"] as string,
            ApplyMergeDocs = row["MergeDocs"] != DBNull.Value && Convert.ToBoolean(row["MergeDocs"]),
            MergeOrder = row["MergeOrderId"] == DBNull.Value ? default : (MergeOrder)Convert.ToByte(row["MergeOrderId"]),
            ApplyCoverSheet = row["CoverSheet"] != DBNull.Value && Convert.ToBoolean(row["CoverSheet"]),
            ApplyBarcode = row["Barcodes"] != DBNull.Value && Convert.ToBoolean(row["Barcodes"]),
            BarcodeFont = row["BarcodesFontId"] == DBNull.Value ? null : (ATBarcodeFont)Convert.ToInt32(row["BarcodesFontId"]),
            BarcodeFontName = row["BarcodeFontName"] as string,
            ReplaceDocument = Convert.ToBoolean(row["ReplaceDocument"])
        })
        .OrderBy(definition => templateIds.IndexOf(definition.TemplateId))
        .ThenBy(definition => definition.Id)
        .ToList();
    }
}
