/*
 * Loads every document cabinet row into a name-to-id lookup, opening a fresh database context from
 * the injected factory for the single query and disposing it when the method ends.
 */
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Importer.Abstractions.Interfaces;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Repositories.Importer
{
    public class DocumentCabinetRepository :IDocumentCabinetRepository
    {

        private readonly IDbContextFactory<GalveVik2015Context> _contextFactory;

        public DocumentCabinetRepository(IDbContextFactory<GalveVik2015Context> contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public async Task<Dictionary<string, int>> GetCabinetDataAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Keys are cabinet names exactly as stored; two rows with the same name make
            // ToDictionaryAsync throw, and an empty table gives an empty dictionary.
            return await context.AtdocumentCabinets
                .ToDictionaryAsync(c => (c.CabinetName), c => c.CabinetId);
        }



     
    }
}
