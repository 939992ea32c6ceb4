/*
 * Reads every document of a work item inside the caller's transaction, including its stored file
 * bytes. One parameterized SELECT joins each document to its cabinet for the name, and the rows
 * are mapped to ATDocument objects in display order.
 */
using DORBENO.Server.Models.Export;
using Microsoft.Data.SqlClient;
using System.Data;

namespace DORBENO.Server.DataAccess;

public static class DocumentRepository
{
    /// <summary>
    /// Gets the documents of a work item with their cabinet, in display order.
    /// </summary>
    internal static List<ATDocument> GetDocuments(SqlConnection connection, int workItemId, SqlTransaction transaction)
    {
        // The LEFT JOIN keeps documents whose cabinet row is missing, leaving CabinetName null.
        // SQL Server sorts a null DisplayOrder first, and ties fall back to DocumentId.
        var selectDocuments = @"SELECT d.DocumentId, d.DocumentName, d.WorkItemId, d.CabinetId, c.CabinetName, d.DisplayOrder, d.Document
              FROM ATDocument d
              LEFT JOIN ATDocumentCabinet c ON c.CabinetID = d.CabinetId
              WHERE d.WorkItemId = @workItemId
              ORDER BY d.DisplayOrder, d.DocumentId";

        var command = new SqlCommand(selectDocuments, connection, transaction);
        command.Parameters.AddWithValue("@workItemId", workItemId);

        var dataSet = new DataSet();
        new SqlDataAdapter(command).Fill(dataSet);

        // DisplayOrder stays null when the column is null, and File is null when the Document
        // column holds no bytes.
        return dataSet.Tables[0].Rows.Cast<DataRow>().Select(row => new ATDocument
        {
            Id = Convert.ToInt32(row["DocumentId"]),
            Name = row["DocumentName"].ToString(),
            WorkItemId = Convert.ToInt32(row["WorkItemId"]),
            CabinetId = Convert.ToInt32(row["CabinetId"]),
            CabinetName = row["CabinetName"] as string,
            DisplayOrder = row["DisplayOrder"] == DBNull.Value ? null : Convert.ToInt32(row["DisplayOrder"]),
            File = row["Document"] as byte[]
        }).ToList();
    }
}
