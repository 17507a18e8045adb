/*
 * Settable implementation of IAppConfig, which exposes the same two values read-only.
 */
using System;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Configuration
{
    public class AppConfig : IAppConfig
    {
        public Language TrainingLanguage { get; set; }

        public DateTimeOffset? WordsListLastUpdated { get; set; }
    }
}
