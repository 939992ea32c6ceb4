/*
 * Numbers each allow right. Values are grouped in ranges by object kind, with 251 to 255 reserved
 * for application-level rights.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;
public enum ATRightAllowRight : Int32
{
    /// <summary>
    /// Zero is also the default value, so an unset right reads as TheSystem.
    /// </summary>
    TheSystem = 0,
    ViewFolderField = 1,
    EditFolderField = 2,
    ViewFieldOrButton = 3,
    ListWorkitems = 4,
    ForwardWorkitems = 5,
    /// <summary>
    /// Gaps in the numbering, such as 6 to 9, match no named member, so casting such an integer
    /// gives an unnamed value.
    /// </summary>
    ProcessUseTemplate = 10,
    ViewDocField = 11,
    EditDocField = 12,
    ChangeDocumentTemplate = 13,
    UseQueue = 20,
    ViewButton = 21,
    ClickButton = 22,
    UseProcess = 30,
    CreateWorkitem = 31,
    AttachDocument = 32,
    DeleteDocument = 33,
    EditDocument = 34,
    DownloadDocument = 35,
    ViewTracking = 36,
    AddNote = 37,
    CloneWorkitems = 38,
    //Allow rights for Application
    AdminaProcess = 251,
    Designer = 252,
    iAdmin = 253,
    RapidWorkPlace = 254,
    /// <summary>
    /// AllApplications is the highest value, 255, just above the single-application rights.
    /// </summary>
    AllApplications = 255
}
