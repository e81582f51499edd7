using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CaldaVex.Storage
{
    public static class StorageManager
    {
        /// <summary>
        /// Writes the bytes as "fileName.pdf" in the app data folder named by the directory type's
        /// Description, replacing any earlier file; returns its full path, or "" when it could not
        /// be written.
        /// </summary>
        public static async Task<string> TrySavePdfAsync(string fileName, byte[] bytes, DirectoryType directoryType)
        {
            try
            {
                var folderName = typeof(DirectoryType).GetField(directoryType.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? "";
                var folder = Path.Combine(FileSystem.AppDataDirectory, folderName);
                Directory.CreateDirectory(folder);

                var path = Path.Combine(folder, fileName + ".pdf");
                using (var stream = File.Create(path))
                    await stream.WriteAsync(bytes, 0, bytes.Length);

                return path;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
