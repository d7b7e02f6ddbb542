using System;
using System.IO;
using SELMELIO.LocalDB;

namespace TeacherSpace.Tests
{
    /// <summary>
    /// For tests that move data between local databases (export from one, import into another): a temporary folder
    /// holding one database folder per name; the shared connection is closed and the folder deleted at the end.
    /// </summary>
    public abstract class LocalDatabases : IDisposable
    {
        protected readonly string mDir;

        protected LocalDatabases(string prefix)
        {
            mDir = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
        }

        /// <summary>Points the shared connection at the database named name.</summary>
        protected void UseDatabase(string name)
        {
            SQLiteHelper.Close();
            SQLiteHelper.DataDirectory = Path.Combine(mDir, name);
        }

        public virtual void Dispose()
        {
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }
    }
}
