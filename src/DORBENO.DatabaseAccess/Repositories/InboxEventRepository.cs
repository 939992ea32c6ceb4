/*
 * Repository for inbox event entities with only the inherited generic operations; the logger it
 * receives is not kept.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories;

public class InboxEventRepository : FENVOZORepository<AtinboxEvent>, IInboxEventRepository
{
    public InboxEventRepository(GalveVik2015Context context, ILogger logger) : base(context)
    {
    }
}
