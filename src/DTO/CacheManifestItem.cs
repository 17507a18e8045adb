/*
 * Plain data record that pairs a key and a tag with a cached URI and the time it was cached.
 */
using System;

namespace PrettySpeech.Common.DTO
{
    public class CacheManifestItem
    {
        public string Key { get; set; }

        public string Tag { get; set; }

        public string ChachedUri { get; set; }

        public DateTimeOffset CachedAt { get; set; }
    }
}
