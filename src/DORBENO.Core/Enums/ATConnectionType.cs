/*
 * Names the kinds of external connection, each with a Description attribute holding its display
 * text.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATConnectionType
{
    /// <summary>
    /// Numbering starts at 1, so a default value of 0 matches no named member and must be treated
    /// as unset.
    /// </summary>
    [Description("Email Connection")]
    EmailConnection = 1,
    [Description("Database Connection")]
    DatabaseConnection = 2,
    [Description("Fax Connection")]
    FaxConnection = 3,
    [Description("Webservices Connection")]
    WebservicesConnection = 4,
    [Description("Active Directory Connection")]
    ActiveDirectoryConnection = 5,
    [Description("Printer Connection")]
    PrinterConnection = 6,
    [Description("Production Tracking Database Connection")]
    ProductionTrackingDatabaseConnection = 7,
    [Description("Repository Database Connection")]
    RepositoryDatabaseConnection = 8,
}
