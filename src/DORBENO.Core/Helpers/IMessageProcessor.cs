/*
 * Turns a message model into a result string; callers await the string it returns.
 */
using DORBENO.Core.Models;
namespace DORBENO.Core.Helpers;

public interface IMessageProcessor
{
    Task<string> ProcessMessage(MessageModel messageModel);
}
