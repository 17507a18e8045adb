/*
 * Realm record of a training set that links one statistics record and a list of words. The Guid id
 * is kept as a 32-digit string without hyphens, and both enums are kept as ints.
 */
using System;
using System.Collections.Generic;
using PrettySpeech.Common.Enums;
using Realms;

namespace PrettySpeech.Common.Entities
{
    public class TrainingSet : RealmObject
    {
        /// <summary>
        /// Realm creates stored objects through this parameterless constructor when it reads them.
        /// </summary>
        public TrainingSet() { }

        public TrainingSet(Guid id, string name, string caption, string imagePath, DateTimeOffset? lastModifiedAt,
            TrainingStatistics statistics, TrainingSetActualityType actualityType, Language language, IList<Word> words)
        {
            // Stored in "N" format, as Word ids are.
            Id = id.ToString("N");
            Name = name;
            Caption = caption;
            ImagePath = imagePath;
            LastModifiedAt = lastModifiedAt;
            Statistics = statistics;
            // Realm keeps no enum properties, so both enums are stored as their int values and
            // need a cast back when read.
            ActualityTypeId = (int)actualityType;
            LanguageId = (int)language;
            Words = words;
        }

        [PrimaryKey]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string ImagePath { get; set; }

        public DateTimeOffset? LastModifiedAt { get; set; }

        public int ActualityTypeId { get; set; }

        public int LanguageId { get; set; }

        public TrainingStatistics Statistics { get; set; }

        /// <summary>
        /// Getter-only, so only the constructor can assign the list; other code can change its
        /// items but not replace it.
        /// </summary>
        public IList<Word> Words { get; }
    }
}
