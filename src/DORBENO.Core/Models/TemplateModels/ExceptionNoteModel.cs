namespace DORBENO.Core.Models.TemplateModels;

public class ExceptionNoteModel
{
    public string ExceptionNote { get; set; }
}
