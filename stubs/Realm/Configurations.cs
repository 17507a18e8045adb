// Stands in for the Realm database: where a realm lives, its schema version and its migration.
using System.IO;

namespace Realms
{
    public abstract class RealmConfigurationBase
    {
        /// <summary>
        /// Instances opened with the same key share one store.
        /// </summary>
        internal abstract string Key { get; }
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

        internal readonly string DatabasePath;

        public RealmConfiguration(string path)
        {
            DatabasePath = path;
        }

        public ulong SchemaVersion { get; set; }

        public MigrationCallbackDelegate MigrationCallback { get; set; }

        internal override string Key => Path.GetFullPath(DatabasePath);
    }

    /// <summary>
    /// Keeps no file: the data lives while an instance on the identifier is open.
    /// </summary>
    public class InMemoryConfiguration : RealmConfigurationBase
    {
        private readonly string _identifier;

        public InMemoryConfiguration(string identifier)
        {
            _identifier = identifier;
        }

        internal override string Key => "memory:" + _identifier;
    }

    public class Migration
    {
        internal Migration(Realm oldRealm, Realm newRealm)
        {
            OldRealm = oldRealm;
            NewRealm = newRealm;
        }

        /// <summary>
        /// The records as the file held them, read dynamically through All(className).
        /// </summary>
        public Realm OldRealm { get; }

        /// <summary>
        /// The same records mapped onto today's classes by property name.
        /// </summary>
        public Realm NewRealm { get; }
    }
}
