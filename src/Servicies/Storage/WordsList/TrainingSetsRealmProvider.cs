/*
 * Stores training sets and their links to words in Realm, with sets keyed by the Guid "N" string.
 * Read methods open a Realm per call and convert entities with ToDto before the using disposes it.
 * The async mutators run through TryHangleAsync, which opens the Realm, awaits the callback and
 * turns any exception into a logged false. Words belong to a set only through its Words list, so
 * linking and clearing change that list rather than the Word objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Entities;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Utils;

namespace PrettySpeech.Common.Servicies.Storage.WordsList
{
    public class TrainingSetsRealmProvider : ITrainingSetsProvider, IRealmStorageProvider
    {
        private readonly RealmConfigurationsFactory _configFactory;
        private readonly bool _inMemory;

        public TrainingSetsRealmProvider(string filename, bool inMemory = false)
        {
            _inMemory = inMemory;
            _configFactory = new RealmConfigurationsFactory(filename);
        }

        public List<TrainingSetInfo> GetAll(Language language)
        {
            using var db = GetRealmDatabase();
            // Realm runs the Where on the int LanguageId. The first ToList materialises the
            // entities so ToDto runs in memory, and the second builds the result before the Realm
            // is disposed.
            return db.All<TrainingSet>().Where(set => set.LanguageId == (int) language)
                .ToList().Select(set => set.ToDto()).ToList();
        }

        public List<WordInfo> GetAllWords(Guid setId)
        {
            using var db = GetRealmDatabase();
            var set = db.Find<TrainingSet>(setId.ToString("N"));

            // The null-conditional Any check covers both a null and an empty Words list, and both
            // cases give an empty list, never null.
            if (set is null || set.Words?.Any() != true)
                return new List<WordInfo>();

            return set.Words.Select(word => word.ToDto()).ToList();
        }

        public TrainingSetInfo? Find(Guid id)
        {
            using var db = GetRealmDatabase();
            var set = db.Find<TrainingSet>(id.ToString("N"));
            return set?.ToDto();
        }

        public async Task<bool> TryAddOrUpdateAsync(TrainingSetInfo set, bool isUpdate)
        {
            // An update needs a real id, so Guid.Empty with isUpdate true fails before any
            // database work.
            if (isUpdate && set.TrainingId == Guid.Empty)
                return false;

            return await TryHangleAsync(async db =>
            {
                await db.WriteAsync(realm =>
                {
                    // On update, the existing set's word links are read before Add replaces it and
                    // are passed to the new TrainingSet so they carry over. On insert, the list
                    // stays null.
                    List<Word> oldWordsLinks = null;
                    if (isUpdate)
                        oldWordsLinks = realm.Find<TrainingSet>(set.TrainingId.ToString("N"))?.Words.ToList();

                    realm.Add(new TrainingSet(
                        set.TrainingId,
                        set.Name,
                        set.Caption,
                        set.ImagePath,
                        set.Modified,
                        statistics: null,
                        actualityType: set.ActualityType,
                        set.Language,
                        oldWordsLinks
                    ), isUpdate);
                }).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        public async Task<bool> TryLinkWordToSetAsync(Guid setId, WordInfo existingWordInfo)
        {
            return await TryHangleAsync(async db =>
            {
                // Both objects are looked up on the Realm that performs the write, so they are
                // live objects that can be linked. A missing set or word reports false.
                var foundSet = db.Find<TrainingSet>(setId.ToString("N"));
                var foundWord = db.Find<Word>(existingWordInfo.Id.ToString("N"));
                if (foundSet is null || foundWord is null)
                    return false;

                // An already linked word returns true without writing, so repeated calls do not
                // add the same word to the list twice.
                if (foundSet.Words.Contains(foundWord))
                    return true;

                await db.WriteAsync(realm => foundSet.Words.Add(foundWord)).ConfigureAwait(false);

                return true;
            }).ConfigureAwait(false);
        }

        public async Task<bool> TryRemoveAsync(Guid id)
        {
            return await TryHangleAsync(async db =>
            {
                var setFromDb = db.Find<TrainingSet>(id.ToString("N"));
                if (setFromDb is null)
                    return false;

                await db.WriteAsync(realm => realm.Remove(setFromDb)).ConfigureAwait(false);
                return true;
            }).ConfigureAwait(false);
        }

        public async Task<bool> TryClearAllWordsAsync(Guid id)
        {
            return await TryHangleAsync(async db =>
            {
                var foundSet = db.Find<TrainingSet>(id.ToString("N"));
                if (foundSet is null)
                    return false;
                await db.WriteAsync(realm => foundSet.Words.Clear()).ConfigureAwait(false);
                return true;
            }).ConfigureAwait(false);
        }

        public Realm GetRealmDatabase() => StorageUtils.GetRealmDatabase(_configFactory, _inMemory);

        /// <summary>
        /// Success means the callback finished without throwing. The Realm is disposed only after
        /// the awaited callback completes, because the using sits inside the try.
        /// </summary>
        private async Task<bool> TryHangleAsync(Func<Realm, Task> dbAsyncCallback)
        {
            try
            {
                using var db = GetRealmDatabase();
                await dbAsyncCallback.Invoke(db).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the callback's own result, so "not found" answers and caught exceptions both
        /// come back as false; only exceptions are written to Trace.
        /// </summary>
        private async Task<bool> TryHangleAsync(Func<Realm, Task<bool>> dbAsyncCallback)
        {
            try
            {
                using var db = GetRealmDatabase();
                return await dbAsyncCallback.Invoke(db).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return false;
            }
        }
    }
}
