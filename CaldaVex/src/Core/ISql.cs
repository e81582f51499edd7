/*
 * Generic persistence contract that saves an object, fetches the stored items of a type and
 * deletes one, returning an int.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CaldaVex.Core
{
	public interface ISql
	{
        Task<bool> Save<T>(T obj);
        Task<IEnumerable<T>> TryGet<T>() where T : new();
	    Task<int> TryDelete<T>(T obj) where T : new();
    }
}
