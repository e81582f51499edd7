/*
 * Stores Discount rows in a SQLite file under the user's documents folder through one async
 * connection opened at construction. The constructor creates the Discount table before any other
 * call can run. Save inserts only Discount objects. TryGet and TryDelete turn any thrown exception
 * into null or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVex.Models;
using Xamarin.Forms;
using SQLite;

namespace CaldaVex.Core
{
    public class LocalDatabase : ISql
    {
        private readonly SQLiteAsyncConnection _database;
        public LocalDatabase()
        {
            // Blocks until table creation finishes, so a Save issued right after construction
            // finds the table in place.
            _database = GetConnectionAsync();
            _database.CreateTableAsync<Discount>().Wait();
        }

        /// <summary>
        /// With the default name the file is database.db3 under MyDocuments; another name gives a
        /// connection to a separate file.
        /// </summary>
        public SQLiteAsyncConnection GetConnectionAsync(string dbname = "database.db3")
        {
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string path = System.IO.Path.Combine(documentsPath, dbname);

            return new SQLiteAsyncConnection(path);
        }

        public async System.Threading.Tasks.Task<bool> Save<T>(T obj)
        {
            // Objects of any other type are not inserted and give false, so the result tells
            // callers whether a row was written.
            if(obj is Discount discount)
            {
                await _database.InsertAsync(discount);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null, not an empty list, signals a failed read, so callers must check for null before
        /// enumerating.
        /// </summary>
        public async System.Threading.Tasks.Task<IEnumerable<T>> TryGet<T>() where T : new()
        {
            try
            {
                return await _database.Table<T>().ToListAsync();
            }
            catch(Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Passes through the count DeleteAsync returns; -1 means an exception was thrown.
        /// </summary>
        public async System.Threading.Tasks.Task<int> TryDelete<T>(T obj) where T : new()
        {
            try
            {
                return await _database.DeleteAsync(obj);
            }
            catch(Exception)
            {
            }

            return -1;
        }
    }
}
