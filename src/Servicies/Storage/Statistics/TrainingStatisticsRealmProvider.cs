/*
 * Stores one score record per Guid in a Realm database, keyed by the Guid's 32-hex-digit "N"
 * string. Each method opens its own Realm through GetRealmDatabase and disposes it on return, so
 * no Realm instance is shared between calls. Writes run inside Write transactions. Save inserts or
 * overwrites a record, Remove deletes one if present, and the two getters return null when the id
 * has no record.
 */
using System;
using PrettySpeech.Common.Entities;
using PrettySpeech.Common.Utils;
using Realms;

namespace PrettySpeech.Common.Servicies.Storage.Statistics
{
    public class TrainingStatisticsRealmProvider : ITrainingStatisticsProvider, IRealmStorageProvider
    {
        private readonly RealmConfigurationsFactory _configFactory;
        private readonly bool _inMemory;

        public TrainingStatisticsRealmProvider(string dbPath, bool inMemory)
        {
            _inMemory = inMemory;
            _configFactory = new RealmConfigurationsFactory(dbPath);
        }

        public void Save(Guid id, double score, DateTimeOffset? actualityUtc)
        {
            using var db = GetRealmDatabase();
            db.Write(() =>
            {
                // The true argument makes Add update the object with the same key, so saving twice
                // for one id overwrites Record and ActualityUtc instead of failing.
                db.Add(new TrainingStatistics {Id = id.ToString("N"), Record = score, ActualityUtc = actualityUtc},
                    true);
            });
        }

        public void Remove(Guid id)
        {
            using var db = GetRealmDatabase();
            db.Write(() =>
            {
                // The lookup runs inside the transaction, so finding and removing happen together.
                // An unknown id is a no-op.
                var statistics = db.Find<TrainingStatistics>(id.ToString("N"));
                if (statistics != null)
                    db.Remove(statistics);
            });
        }

        public DateTimeOffset? GetActualityUtcIfExist(Guid id)
        {
            using var db = GetRealmDatabase();
            var found = db.Find<TrainingStatistics>(id.ToString("N"));
            return found?.ActualityUtc;
        }

        public double? GetScoreOrNull(Guid id)
        {
            using var db = GetRealmDatabase();
            var found = db.Find<TrainingStatistics>(id.ToString("N"));
            return found?.Record;
        }

        public Realm GetRealmDatabase() => StorageUtils.GetRealmDatabase(_configFactory, _inMemory);
    }
}
