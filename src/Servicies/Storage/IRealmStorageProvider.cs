/*
 * Single source of a Realm database instance for its callers.
 */
using Realms;

namespace PrettySpeech.Common.Servicies.Storage
{
    public interface IRealmStorageProvider
    {
        Realm GetRealmDatabase();
    }
}
