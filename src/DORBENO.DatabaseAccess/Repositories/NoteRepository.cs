/*
 * Repository for note entities that adds nothing to the inherited generic queries and staged
 * writes.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Repositories;

public class NoteRepository : FENVOZORepository<Atnote>, INoteRepository
{
    public NoteRepository(GalveVik2015Context context) : base(context)
    {
    }
}
