/*
 * Realm record pairing a key with a stored URI and the time it was cached.
 */
using System;
using Realms;

namespace PrettySpeech.Common.Entities
{
    public class CacheItem : RealmObject
    {
        public string Key { get; set; }

        public string ChachedUri { get; set; }

        public DateTimeOffset CachedAt { get; set; }
    }
}
