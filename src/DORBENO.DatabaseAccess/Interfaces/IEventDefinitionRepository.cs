/*
 * Repository contract for AteventDefinition entities that adds no members of its own.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IEventDefinitionRepository : IIWSRepository<AteventDefinition>
    {
    }
}
