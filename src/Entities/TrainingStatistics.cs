/*
 * Realm record of one training result, keyed by a string id, with a record score and optional
 * actuality time.
 */
using System;
using Realms;

namespace PrettySpeech.Common.Entities
{
    public class TrainingStatistics : RealmObject
    {
        [PrimaryKey]
        public string Id { get; set; }

        public double Record { get; set; }

        public DateTimeOffset? ActualityUtc { get; set; }
    }
}
