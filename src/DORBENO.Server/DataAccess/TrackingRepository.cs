/*
 * Reads and writes tracking data in SQL Server through ADO.NET, on a SqlConnection the caller
 * supplies and keeps ownership of. GetTrackingDefinition finds the enabled definition for a
 * process and event. The Id of that definition is the kind of key the other two methods take.
 * InsertTrackingRecord writes one tracking row for a work item. GetExternalTrackingData loads the
 * external templates of a definition together with their column mappings. Every query is
 * parameterised, and results are loaded into a DataSet before they are mapped to model objects.
 */
using DORBENO.Core.Enums;
using DORBENO.Server.Models.Tracking;
using Microsoft.Data.SqlClient;
using System.Data;

namespace DORBENO.Server.DataAccess
{
    public static class TrackingRepository
    {
        /// <summary>
        /// Gets the tracking definition.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="processId">The process identifier.</param>
        /// <param name="eventId">The event identifier.</param>
        /// <returns></returns>
        internal static TrackingDefinition? GetTrackingDefinition(SqlConnection connection, int processId, int eventId)
        {
            // Stays null when no enabled row matches, which is how the caller learns that there is
            // no definition.
            TrackingDefinition? trackingDefinition = null;

            // NOWAIT makes the read fail at once instead of waiting on locks. There is no ORDER
            // BY, so if several rows match, which one TOP (1) returns is not defined.
            var selectTrackingDefinition = @$"SELECT TOP (1) Id, EventName, Description, Message, EnableExternal FROM ATTrackingDefinition With (NoWait) 
                           WHERE ProcessId = @processId AND EventId = @eventId AND Enable = @enabled";
             
            var command = new SqlCommand(selectTrackingDefinition, connection);
            command.Parameters.AddWithValue("@processId", processId);
            command.Parameters.AddWithValue("@eventId", eventId);
            // Only rows whose Enable flag is true are considered.
            command.Parameters.AddWithValue("@enabled", true);

            var adapter = new SqlDataAdapter(command);
            var dataSet = new DataSet();
            // Fill opens the connection itself if it is closed and returns it to its earlier state
            // afterwards.
            adapter.Fill(dataSet);
            // see if any rows were returned
            var dataRowsCount = dataSet.Tables[0].Rows.Count;
            if (dataRowsCount == 0)
            {
                return trackingDefinition;
            }

            // Only the first row is mapped.
            DataRow row = dataSet.Tables[0].Rows[0];
           
            // An Id that cannot be parsed becomes 0, and an EnableExternal that cannot be parsed
            // becomes false. For example, a DBNull Id turns into empty text, so Id ends up as 0.
            trackingDefinition = new TrackingDefinition
            {
                Id = int.TryParse(row["Id"].ToString(), out var rowId) ? rowId : 0,
                Message = row["Message"].ToString(),
                EnabledExternal = bool.TryParse(row["EnableExternal"].ToString(), out var rowEnableExternal) && rowEnableExternal
            };

            return trackingDefinition;
        }

        /// <summary>
        /// Writes one tracking row for a work item; the user name and the action id are stored as
        /// SQL NULL under the conditions below.
        /// </summary>
        internal static void InsertTrackingRecord(SqlConnection connection, int trackingDefinitionId, int workItemId, string lastAction, int sourceQueueId, string sourceUser, string buttonId,  string message)
        {
            var insertCommand = new SqlCommand(@$"
            Insert Into ATTrackingRecord (TrackingDate, WorkItemId, UserName, TrackingDefinitionId, LastActionId, Message) 
            Values (@trackingDate, @workItemId,@userName, @trackingDefinitionId, @lastActionid, @message)", connection);
            // DateTime.Now is the local time of this process, not UTC.
            insertCommand.Parameters.AddWithValue("@trackingDate",  DateTime.Now);
            insertCommand.Parameters.AddWithValue("@workItemId", workItemId);

            // The user is recorded only when it is non-empty and either the item came from a queue
            // (sourceQueueId above 0) or no action was given. For example, queue 0 with the action
            // "Approve" stores NULL even when the user is known.
            if ((sourceQueueId > 0 || string.IsNullOrEmpty(lastAction)) && !string.IsNullOrEmpty(sourceUser))
                insertCommand.Parameters.AddWithValue("@userName", sourceUser);
            else
                insertCommand.Parameters.AddWithValue("@userName", DBNull.Value);

            insertCommand.Parameters.AddWithValue("@trackingDefinitionId", trackingDefinitionId);

            // A null or empty button id is stored as NULL rather than as an empty string.
            if (!string.IsNullOrEmpty(buttonId))         
                 insertCommand.Parameters.AddWithValue("@lastActionId", buttonId);
            else
               insertCommand.Parameters.AddWithValue("@lastActionId", DBNull.Value);
            
           
            insertCommand.Parameters.AddWithValue("@message", message);

            // Unlike Fill, ExecuteNonQuery needs the connection to be open already.
            insertCommand.ExecuteNonQuery(); 
        }
   
        /// <summary>
        /// Loads the external templates linked to a definition in their configured order, each with
        /// the column mappings of its template.
        /// </summary>
        internal static List<ExternalTrackingTemplate> GetExternalTrackingData(SqlConnection connection, int trackingDefinitionId)
        {
            var externalTrackingTemplates = new List<ExternalTrackingTemplate>();

            // Sends two result sets in one batch. The first holds the templates with their
            // connection strings, sorted by [Order]; the second holds every mapping row of those
            // templates. The DataSet puts them in Tables[0] and Tables[1].
            var selectExternalEntries = @"SELECT t.Id, t.Name, T.DbName, c.ConnectionString
              FROM [dbo].[ATTrackingDefinitionTemplates] AS tdt
              JOIN ATTemplates t ON tdt.TemplateId = t.Id
              JOIN ATConnection c ON t.DbConnectionId = c.Id
              WHERE tdt.TrackingDefinitionId = @trackingDefinitionId        
              ORDER BY tdt.[Order]      
              
              SELECT etd.Id, tdt.TrackingDefinitionId, tdt.TemplateId, etd.DBTableName, etd.DbColumnName, etd.SourceTypeId, etd.SourceValue, etd.DbColumnName, etd.DBDataType
                FROM [dbo].[ATTrackingDefinitionTemplates] tdt
                JOIN ATExternalTrackingDefinition etd ON tdt.TemplateId = etd.TemplateId
                WHERE tdt.TrackingDefinitionId = @trackingDefinitionId";

            var command = new SqlCommand(selectExternalEntries, connection);
            command.Parameters.AddWithValue("@trackingDefinitionId", trackingDefinitionId);

            var adapter = new SqlDataAdapter(command);

            var dataSet = new DataSet();
            adapter.Fill(dataSet);
            var rowsCount = dataSet.Tables[0].Rows.Count;
            // With no templates, the mapping rows are never read.
            if (rowsCount == 0)
            {
                return externalTrackingTemplates;
            }

            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // Unlike GetTrackingDefinition, int.Parse here throws on bad data instead of
                // falling back to 0.
                var externalTrackingTemplate = new ExternalTrackingTemplate
                {
                    Id = int.Parse(row["Id"].ToString()),
                    Name = row["Name"].ToString(),
                    ConnectionString = row["ConnectionString"].ToString(),
                    DbName = row["DbName"].ToString(),           
                    ExternalTrackingDefinitions = new List<ExternalTrackingDefinition>()
                };

                externalTrackingTemplates.Add(externalTrackingTemplate);
            }

            foreach (DataRow row in dataSet.Tables[1].Rows)
            {
                var templateId = int.Parse(row["TemplateId"].ToString());
                // SourceTypeId text such as "2" parses to the enum member with that value. A
                // number that has no member still parses, but non-numeric text that is not a
                // member name throws.
                var externalTrackingDefinition = new ExternalTrackingDefinition
                {
                    Id = int.Parse(row["Id"].ToString()),
                    TrackingDefinitionId = int.Parse(row["TrackingDefinitionId"].ToString()),
                    TemplateId = templateId,
                    DbTableName = row["DBTableName"].ToString(),
                    DbColumnName = row["DbColumnName"].ToString(),
                    SourceType = (ATExternalTrackingSourceType)Enum.Parse(typeof(ATExternalTrackingSourceType), row["SourceTypeId"].ToString()),
                    SourceValue = row["SourceValue"].ToString(),
                    DbDataType = row["DBDataType"].ToString()
                };

                // First throws when the template is missing from the first result set, for example
                // a template with no matching ATConnection row, which the inner join drops.
                var externalTemplate = externalTrackingTemplates.First(template => template.Id == templateId);
                if (externalTemplate.ExternalTrackingDefinitions == null)
                {
                    externalTemplate.ExternalTrackingDefinitions = new List<ExternalTrackingDefinition> { externalTrackingDefinition };
                    continue;
                }

                externalTemplate.ExternalTrackingDefinitions.Add(externalTrackingDefinition);
            }

            // Templates come back sorted by [Order]. Mappings within a template keep the row order
            // of the second query, which has no ORDER BY.
            return externalTrackingTemplates;
        }
    }
}
