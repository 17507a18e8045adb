/*
 * Word record shared by storage and training contracts. Its language is passed at construction but
 * stays settable, and IsListed, Score and LastUpdated carry per-word state alongside name,
 * translation and transcriptions.
 */
using System;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.DTO
{
    public class WordInfo
    {
        public WordInfo(Language language)
        {
            Language = language;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Translation { get; set; }

        public string[] Transcription { get; set; }

        public Language Language { get; set; }

        public bool IsListed { get; set; }

        public double Score { get; set; }

        public DateTimeOffset? LastUpdated { get; set; }
    }
}
