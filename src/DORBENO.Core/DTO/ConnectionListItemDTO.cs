/*
 * Carries a stored database connection's id, name, description, connection string and credentials
 * as one immutable record.
 */
namespace DORBENO.Core.DTO;

public record ConnectionListItemDTO
{
    /// <summary>
    /// Each property is set only here; the private setters keep it fixed afterwards, and record
    /// equality compares all six values.
    /// </summary>
    public ConnectionListItemDTO(
        int id, 
        string? name, 
        string? description, 
        string? connectionString, 
        string? userName, 
        string? password)
    {
        Id = id;
        Name = name;
        Description = description;
        ConnectionString = connectionString;
        UserName = userName;
        Password = password;
    }

    public int Id { get; private set; }
    public string? Name { get; private set; }
    public string? Description { get; private set; }
    public string? ConnectionString { get; private set; }
    public string? UserName { get; private set; }
    public string? Password { get; private set; }
}
