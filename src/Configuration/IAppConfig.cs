/*
 * Read-only view of the settings, which AppConfig implements with public setters.
 */
using System;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Configuration
{
    public interface IAppConfig
    {
        Language TrainingLanguage { get; }

        DateTimeOffset? WordsListLastUpdated { get; }
    }
}
