/*
 * Single flag that reports whether logging out succeeded; it is false unless set.
 */
namespace DORBENO.Core.DTO;

public class LogOutResponseDto
{
    public bool LogOutSuccessful { get; set; }
}
