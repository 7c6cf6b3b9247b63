/*
 * Fetches the settings record; the call takes no key or filter.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Data.Repositories;

public interface ISettingsRepository
{
    Task<SettingsRecord> GetAsync();
}
