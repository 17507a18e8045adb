using System.Threading.Tasks;

namespace PrettySpeech.Common.Servicies.Storage.ImageCache
{
    /// <summary>
    /// The library's caller hands in its own subclass, which keeps the pictures where its platform
    /// can show them.
    /// </summary>
    public abstract class ImageCacheProviderBase
    {
        public abstract bool IsCached(string url);

        public abstract string GetCachedUri(string url);

        /// <summary>
        /// Returns the URI of the saved picture.
        /// </summary>
        public abstract Task<string> SaveFromUrlAsync(string url, byte[] bytes);
    }
}
