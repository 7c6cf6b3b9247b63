/*
 * Reads settings through the injected database context.
 */
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

/// <summary>
/// Reads the single settings row, untracked.
/// </summary>
public class SettingsRepository : ISettingsRepository
{
    private readonly PssDbContext _context;

    public SettingsRepository(PssDbContext context)
    {
        _context = context;
    }

    public Task<SettingsRecord> GetAsync()
    {
        // Ordering by id picks the lowest-id row if several exist, and an empty table yields null.
        // AsNoTracking leaves the result unattached to the context.
        return _context.Settings
            .AsNoTracking()
            .OrderBy(x => x.Id)
            .FirstOrDefaultAsync();
    }
}
