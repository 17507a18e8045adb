/*
 * Turns downloaded training set data into display infos and keeps the stored sets for a language
 * in step with them. For each loaded set it resolves an image through the optional image cache and
 * picks a display name. It also uses saved statistics to decide whether the set is new, modified
 * or already trained. It then adds, updates, clears or removes stored sets to match the loaded
 * list. TryUpdateScoreForSet saves a score only when it beats the saved one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage.ImageCache;
using PrettySpeech.Common.Servicies.Storage.Statistics;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using PrettySpeech.Common.Utils;

namespace PrettySpeech.Common.Servicies.Storage
{
    public class TrainingSetsService
    {
        private readonly ITrainingSetsProvider _setsProvider;

        private readonly ITrainingStatisticsProvider _statisticsProvider;

        private readonly ImageCacheProviderBase _imageCache;

        public TrainingSetsService(ITrainingSetsProvider setsProvider, ITrainingStatisticsProvider statisticsProvider, ImageCacheProviderBase imageCache)
        {
            _setsProvider = setsProvider;
            _statisticsProvider = statisticsProvider;
            _imageCache = imageCache;
        }

        public async Task<List<TrainingSetInfo>> GetTrainingSetInfosAsync(HttpClient client, Language language, List<TrainingSetData> loadedSets)
        {
            var infos = new List<TrainingSetInfo>();
            foreach (var set in loadedSets)
            {
                var imageUrl = await LoadSetImageAsync(set.PictureUrl, client, _imageCache).ConfigureAwait(false);
                // Falls back to the name when the translation is null or empty.
                var nameAndTranslation = string.IsNullOrEmpty(set.Translation) ? set.Name : set.Translation;
                var actualityType = this.GetActualityType(set);
                infos.Add(new TrainingSetInfo(set.Id, set.Name, nameAndTranslation.GetWithCapitalLetter(), imageUrl, set.Modified, actualityType, language));
            }

            return await this.UpdateAllSetsInStorageAsync(infos, language).ConfigureAwait(false);
        }

        public TrainingSetActualityType GetActualityType(TrainingSetData data)
        {
            // A set with no saved score, or with no statistics provider at all, counts as new.
            if (_statisticsProvider?.GetScoreOrNull(data.Id) == null)
            {
                return TrainingSetActualityType.New;
            }

            var actualityOnDevice = _statisticsProvider.GetActualityUtcIfExist(data.Id);
            if (actualityOnDevice == null)
            {
                if (data.Modified != null)
                {
                    return TrainingSetActualityType.Modified;
                }
            }

            // The set is modified when the server time is later than the device's saved time, and
            // its stale statistics are dropped. With no saved time and no server time, the
            // comparison is false and the set counts as trained.
            if (data.Modified?.ToUniversalTime() > actualityOnDevice)
            {
                _statisticsProvider.Remove(data.Id);
                return TrainingSetActualityType.Modified;
            }

            return TrainingSetActualityType.Trainied;
        }

        public bool TryUpdateScoreForSet(TrainingSetInfo set, double newScore, out double oldScore)
        {
            // A missing score counts as 0, and only a strictly higher score is saved; for example,
            // an old score of 0.7 and a new score of 0.7 return false.
            oldScore = _statisticsProvider.GetScoreOrNull(set.TrainingId) ?? 0;

            if (oldScore >= newScore)
            {
                return false;
            }

            _statisticsProvider.Save(set.TrainingId, newScore, set.Modified);
            return true;
        }

        /// <summary>
        /// Returns the loaded infos in their given order; stored sets of the language that are
        /// absent from the loaded list are removed afterwards.
        /// </summary>
        private async Task<List<TrainingSetInfo>> UpdateAllSetsInStorageAsync(List<TrainingSetInfo> setInfos, Language language)
        {
            List<TrainingSetInfo> resultSetList = new List<TrainingSetInfo>();
            var setsInStorage = _setsProvider.GetAll(language);

            foreach (var loadedSet in setInfos)
            {
                // SingleOrDefault expects at most one stored set per TrainingId. A modified set
                // loses its stored words before the update. The matched set is then taken out of
                // the list, so only unmatched sets remain for removal.
                var sameSet = setsInStorage.SingleOrDefault(info => info.TrainingId == loadedSet.TrainingId);
                if (sameSet != null)
                {
                    if (loadedSet.ActualityType == TrainingSetActualityType.Modified)
                    {
                        await _setsProvider.TryClearAllWordsAsync(sameSet.TrainingId).ConfigureAwait(false);
                    }

                    setsInStorage.Remove(sameSet);
                }

                await _setsProvider.TryAddOrUpdateAsync(loadedSet, isUpdate: sameSet != null).ConfigureAwait(false);
                resultSetList.Add(loadedSet);
            }

            foreach (var info in setsInStorage)
            {
                await _setsProvider.TryRemoveAsync(info.TrainingId).ConfigureAwait(false);
            }

            return resultSetList;
        }

        private async Task<string> LoadSetImageAsync(string url, HttpClient client, ImageCacheProviderBase cache)
        {
            // Without a cache, the remote url itself serves as the image source.
            if (cache == null)
            {
                return url;
            }

            if (cache.IsCached(url))
            {
                return cache.GetCachedUri(url);
            }

            try
            {
                // An error status throws, so an error response body is not cached as the image.
                var respose = await client.GetAsync(url).ConfigureAwait(false);
                respose.EnsureSuccessStatusCode();
                var bytes = await respose.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return await cache.SaveFromUrlAsync(url, bytes).ConfigureAwait(false);
            }
            catch (System.Exception)
            {
                // Any failure yields the error image instead of throwing, so one bad image does
                // not stop the loop over sets.
                return GlobalDefs.ErrorImage;
            }
        }
    }
}
