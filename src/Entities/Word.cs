/*
 * Realm-persisted word entry keyed by a string form of a Guid. Its constructor turns the Guid and
 * the Language enum into the string and int forms that the stored properties hold.
 */
using PrettySpeech.Common.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using Realms;

namespace PrettySpeech.Common.Entities
{
    public class Word : RealmObject
    {
        public Word() { }

        public Word(Guid id, string name, string translation, string transcription, string[] transcriptionArray,
            Language language, bool isListed, double score, DateTimeOffset? lastUpdated)
        {
            // The "N" format gives 32 hex digits with no hyphens, so a given Guid always maps to
            // the same key string.
            Id = id.ToString("N");
            Name = name;
            Translation = translation;
            Transcription = transcription;
            TranscriptionArray = transcriptionArray;
            IsListed = isListed;
            Score = score;
            LastUpdated = lastUpdated;
            // Stores the enum's underlying int value, so reading it back needs a cast to Language.
            LanguageId = (int)language;
        }

        /// <summary>
        /// Realm requires this key to be unique among stored Word objects.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Translation { get; set; }

        public string Transcription { get; set; }

        public IList<string> TranscriptionArray { get; }

        public bool IsListed { get; set; }

        public double Score { get; set; }

        public DateTimeOffset? LastUpdated { get; set; }

        public int LanguageId { get; set; }
    }
}
