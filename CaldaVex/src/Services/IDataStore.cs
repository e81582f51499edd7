/*
 * Generic item store keyed by a string id, with add, update, delete, single lookup and listing.
 * Listing takes an optional forceRefresh flag that defaults to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CaldaVex.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItem(T item);
        Task<bool> UpdateItem(T item);
        Task<bool> DeleteItem(string id);
        Task<T> GetItem(string id);
        Task<IEnumerable<T>> GetItems(bool forceRefresh = false);
    }
}
