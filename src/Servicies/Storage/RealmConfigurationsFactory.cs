/*
 * Builds Realm configurations for a given file at schema version 2, with a migration callback that
 * upgrades older files step by step. The callback runs the V1 step for files below version 1 and
 * the V2 step for files below version 2, in that order. A version 0 file gets both steps, and V2
 * then cleans up the words that V1 has just rebuilt. GetRealm opens a realm with this
 * configuration in one call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PrettySpeech.Common.Entities;
using Realms;

namespace PrettySpeech.Common.Servicies.Storage
{
    public class RealmConfigurationsFactory
    {
        public string FileName { get; }

        public RealmConfigurationsFactory(string filename)
        {
            FileName = filename;
        }

        /// <summary>
        /// Get latest configuration with migration support
        /// </summary>
        public RealmConfiguration Latest()
        {
            var config = new RealmConfiguration(FileName);
            config.SchemaVersion = 2;
            config.MigrationCallback = (migration, oldSchemaVersion) =>
            {
                Trace.WriteLine($"Current schema version is {oldSchemaVersion}");
                if (oldSchemaVersion < 1)
                {
                    this.MigrationV1(migration);
                }

                if (oldSchemaVersion < 2)
                {
                    this.MigrationV2(migration);
                }
            };
            return config;
        }

        public static Realm GetRealm(string filename)
        {
            var configurationsFactory = new RealmConfigurationsFactory(filename: filename);
            return Realm.GetInstance(configurationsFactory.Latest());
        }

        /// <summary>
        /// Rebuilds every old Word as a new Word with a fresh 32-digit Guid id, marked listed and
        /// with a zero score, then empties the new realm and adds them. The trailing ToList creates
        /// all the objects before RemoveAll runs.
        /// </summary>
        private void MigrationV1(Migration migration)
        {
            Trace.WriteLine($"Migrating to schema V1");
            var newWordsData = migration.OldRealm.All("Word").ToList().Select(o => new Word()
            {
                Id = Guid.NewGuid().ToString("N"),
                Name = o.Name,
                Translation = o.Translation,
                Transcription = o.Transcription,
                LanguageId = (int)o.LanguageId,
                IsListed = true,
                Score = 0,
            }).ToList();

            migration.NewRealm.RemoveAll();

            foreach (var word in newWordsData)
            {
                migration.NewRealm.Add(word, update: false);
            }
        }

        /// <summary>
        /// Clears each translation that equals its name exactly, case-sensitive, and drops the
        /// transcription data and the last update time from every word.
        /// </summary>
        private void MigrationV2(Migration migration)
        {
            Trace.WriteLine($"Migrating to schema V2");
            var mergedWords = migration.NewRealm.All<Word>();
            foreach (var word in mergedWords)
            {
                if (word.Translation.Equals(word.Name))
                {
                    word.Translation = string.Empty;
                }

                word.Transcription = null;
                word.LastUpdated = null;
                word.TranscriptionArray.Clear();
            }
        }
    }
}
