/*
 * Finds an embedded resource stream by matching the end of its manifest name against a filename,
 * in the given assembly or else the executing one. When caching is on, each filename is matched
 * against the name list once, and the matched name, or null, is remembered for later calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PrettySpeech.Common.Servicies.Storage
{
    public class EmbeddedResourcesRegistry
    {
        /// <summary>
        /// Maps each requested filename to the first manifest name ending with it, or to null; the
        /// field is null when caching is off, so every call scans again.
        /// </summary>
        private readonly Dictionary<string, string> _paths;

        private readonly Assembly _assembly;

        public EmbeddedResourcesRegistry(bool enableCache = true, Assembly assembly = null)
        {
            _assembly = assembly;
            _paths = enableCache ? new Dictionary<string, string>() : null;
        }

        public Stream SearchFile(string filename)
        {
            Assembly assembly = _assembly ?? Assembly.GetExecutingAssembly();
            var allResources = assembly.GetManifestResourceNames();
            if (_paths != null && _paths.TryGetValue(filename, out string resourcePath))
            {
                return resourcePath == null ? null : assembly.GetManifestResourceStream(resourcePath);
            }

            var imageName = allResources.FirstOrDefault(name => name.EndsWith(filename));

            // Caches the result even when no resource matched, so null is returned again for the
            // same filename.
            _paths?.Add(filename, imageName);
            var imageStream = imageName == null ? null : assembly.GetManifestResourceStream(imageName);

            return imageStream;
        }
    }
}
