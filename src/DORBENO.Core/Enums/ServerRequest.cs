/*
 * Numbers the requests sent to a server for a work item: create, forward, finish or error.
 */
namespace DORBENO.Core.Enums;

public enum ServerRequest
{
    NewWorkItem = 1,
    ForwardExistingWorkItem = 9,
    FinishWorkItem = 10,
    ErrorWorkItem = 999
}
