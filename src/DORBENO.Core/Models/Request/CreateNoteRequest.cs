namespace DORBENO.Core.Models.Request;

public class CreateNoteRequest : BaseRequest
{
    public CreateNoteRequestItem Note { get; set; }
}
