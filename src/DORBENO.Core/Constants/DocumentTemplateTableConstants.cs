/*
 * Builds the name of the per-template table that holds document template data, and gives the names
 * of its two key columns.
 */
namespace DORBENO.Core.Constants;

public static class DocumentTemplateTableConstants
{
    public const string DocumentIdColumnName = "DocumentId";
    public const string InstanceIdColumnName = "InstanceId";

    public static string GetDocumentTemplateTableName(string templateName)
    {
        // Adds the fixed prefix to the template name, so a template named Invoice maps to the
        // table ATD_Invoice.
        return $"ATD_{templateName}";
    }
}
