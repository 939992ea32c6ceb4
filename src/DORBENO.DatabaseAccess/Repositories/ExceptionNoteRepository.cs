/*
 * Repository for AtexceptionNote entities that adds no members of its own, taking all its data
 * access from the FENVOZORepository base over the context.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class ExceptionNoteRepository : FENVOZORepository<AtexceptionNote>, IExceptionNoteRepository
    {
        public ExceptionNoteRepository(GalveVik2015Context context) : base(context)
        {

        }
    }
}
