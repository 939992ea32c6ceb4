/*
 * Names the template kinds, with Description attributes giving display text.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATTemplateType
{
    [Description("Document Template")]
    Document = 1,
    [Description("Tracking Template")]
    Tracking = 2,
    [Description("Repository Template")]
    Repository = 3,
    /// <summary>
    /// The display text for DocumentExport is Export Template and for DocumentConversion is
    /// Conversion Template, so display text and member name differ here.
    /// </summary>
    [Description("Export Template")]
    DocumentExport = 4,
    [Description("Conversion Template")]
    DocumentConversion = 5
}
