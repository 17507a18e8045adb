/*
 * Opens a Realm database, either in memory keyed by the factory's file name or on disk with the
 * factory's latest configuration.
 */
using PrettySpeech.Common.Servicies.Storage;
using Realms;

namespace PrettySpeech.Common.Utils
{
    public static class StorageUtils
    {      
        public static Realm GetRealmDatabase(RealmConfigurationsFactory factory, bool inMemory)
        {
            RealmConfigurationBase configuration;

            if (inMemory)
            {
                // In-memory data is not written to disk.
                configuration = new InMemoryConfiguration(factory.FileName);
            }
            else
            {
                configuration = factory.Latest();
            }
           
            return Realm.GetInstance(configuration);
        }
    }
}
