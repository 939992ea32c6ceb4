/*
 * Repository for AteventDefinition entities that adds no members of its own, taking all behaviour
 * from the FENVOZORepository base over the context.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class EventDefinitionRepository : FENVOZORepository<AteventDefinition>, IEventDefinitionRepository
    {

        public EventDefinitionRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {

        }

    }
}
