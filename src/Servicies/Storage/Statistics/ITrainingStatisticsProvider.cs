/*
 * Score and actuality time kept per Guid; both reads return nullable values.
 */
using System;

namespace PrettySpeech.Common.Servicies.Storage.Statistics
{
    public interface ITrainingStatisticsProvider
    {
        void Save(Guid id, double score, DateTimeOffset? actualityUtc);

        void Remove(Guid id);

        DateTimeOffset? GetActualityUtcIfExist(Guid id);

        double? GetScoreOrNull(Guid id);
    }
}
