/*
 * Lists the lowercase system variable names that can be resolved, grouped into sets by the kind of
 * record each name is read from: work item, work item data, reference, user, process and event
 * definitions, exception and URL settings.
 */
namespace DORBENO.Core.Constants;

public class PDVariables
{
    /// <summary>
    /// Every entry is lowercase, and these sets use the default case-sensitive string comparer, so
    /// a caller must lowercase a name before calling Contains.
    /// </summary>
    public static readonly HashSet<string> WorkItemVariables = [
        "workitemid",
        "sourceuser",
        "sourcequeueid",
        "eventid",
        "lastaction",
        "exceptionnote"
        ];

    public static readonly HashSet<string> WorkItemDataVariables = [
        "created",
        "creator",
        "lockedby",
        "priority",
        "workitemname",
        "processid",
        ];

    public static readonly HashSet<string> WorkItemReferenceVariables = [
        "workitemreferenceid",
        "arrivaldate",
        "assignedto",
        "expirationtime",
        "expired",
        "queueid",
        "lastactionuser",
        "status"
        ];

    /// <summary>
    /// These names resolve to user display names, while the set below holds the matching email
    /// variants.
    /// </summary>
    public static readonly HashSet<string> UserVariables =
    [
        "sourceuserdisplayname",
        "lastactionuserdisplayname",
        "creatordisplayname"
        ];

    public static readonly HashSet<string> UserPropertyVariables =
    [
        "sourceuseremail",
        "lastactionuseremail",
        "creatoremail"
        ];

    public static readonly HashSet<string> ProcessDefinitionVariables =
    [
        "processname",
        "processversion",
        ];

    public static readonly HashSet<string> EventDefinitionVariables =
    [
        "eventname",
        "server",
        "eventtype"
        ];

    /// <summary>
    /// exceptionnote is also in WorkItemVariables, so one name can match more than one set and the
    /// order of checks decides which source wins.
    /// </summary>
    public static readonly HashSet<string> ExceptionVariables =
    [
        "exceptionnote"
        ];

    public static readonly HashSet<string> UrlVariables =
    [
        "supportemailaddress",
        "rapidurl"
        ];
}
