/*
 * Repository for Atconnection entities that only hands the database context to FENVOZORepository
 * and adds no members.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Repositories;

public class ConnectionRepository : FENVOZORepository<Atconnection>, IConnectionRepository
{
    public ConnectionRepository(GalveVik2015Context context) : base(context)
    {
    }
}
