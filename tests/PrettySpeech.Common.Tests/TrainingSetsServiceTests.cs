/*
 * Tests how TrainingSetsService turns loaded training set data into stored set infos with
 * actuality states, and how it fetches set pictures through an image cache. The sets, statistics
 * and words stores share one database path, created for each test instance. The first test moves a
 * set from New to Trainied to Modified through a score, a word link and a later Modified time. The
 * second uses an in-memory cache and a counting HTTP handler to check what gets downloaded and
 * what gets cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage;
using PrettySpeech.Common.Servicies.Storage.ImageCache;
using PrettySpeech.Common.Servicies.Storage.Statistics;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using Xunit;

namespace PrettySpeech.Common.Tests
{
    public class TrainingSetsServiceTests
    {
        private readonly TrainingSetsRealmProvider _sets;
        private readonly TrainingStatisticsRealmProvider _statistics;
        private readonly WordsListRealmProvider _words;

        public TrainingSetsServiceTests()
        {
            var path = TestDb.NewPath();
            _sets = new TrainingSetsRealmProvider(path);
            _statistics = new TrainingStatisticsRealmProvider(path, false);
            _words = new WordsListRealmProvider(path);
        }

        [Fact]
        public async Task SyncFollowsScoresAndModifications()
        {
            // No image cache is given, and a null HttpClient is passed below, because these sets
            // have no picture URL.
            var service = new TrainingSetsService(_sets, _statistics, null);
            var animals = new TrainingSetData { Id = Guid.NewGuid(), Name = "animals", Translation = "животные", Modified = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero) };
            var food = new TrainingSetData { Id = Guid.NewGuid(), Name = "food" };

            var infos = await service.GetTrainingSetInfosAsync(null, Language.English, new List<TrainingSetData> { animals, food });

            // A caption is the capitalised Translation, or the capitalised Name when there is no
            // translation: animals gives Животные and food gives Food.
            Assert.Equal(new[] { ("Животные", TrainingSetActualityType.New), ("Food", TrainingSetActualityType.New) },
                infos.Select(info => (info.Caption, info.ActualityType)));
            Assert.Equal(2, _sets.GetAll(Language.English).Count);

            Assert.True(service.TryUpdateScoreForSet(infos[0], 0.7, out _));
            // The first score is accepted. A later call with 0.5 returns false and reports the
            // stored 0.7 through oldScore.
            Assert.False(service.TryUpdateScoreForSet(infos[0], 0.5, out var oldScore));
            Assert.Equal(0.7, oldScore);
            var cat = new WordInfo(Language.English) { Name = "cat", Translation = "кот" };
            _words.TryAdd(cat);
            await _sets.TryLinkWordToSetAsync(animals.Id, cat);
            // With a stored score and a linked word, a new sync is expected to mark the set
            // Trainied, both in the result and in the store.
            infos = await service.GetTrainingSetInfosAsync(null, Language.English, new List<TrainingSetData> { animals, food });
            Assert.Equal(TrainingSetActualityType.Trainied, infos[0].ActualityType);
            Assert.Equal(TrainingSetActualityType.Trainied, _sets.Find(animals.Id).ActualityType);
            Assert.Single(_sets.GetAllWords(animals.Id));

            // Moving Modified one day later makes the next sync mark the set Modified and drop its
            // word links and score. food is left out of this call's list and is removed from the
            // store.
            animals.Modified = animals.Modified.Value.AddDays(1);
            infos = await service.GetTrainingSetInfosAsync(null, Language.English, new List<TrainingSetData> { animals });
            Assert.Equal(TrainingSetActualityType.Modified, Assert.Single(infos).ActualityType);
            Assert.Equal(TrainingSetActualityType.Modified, _sets.Find(animals.Id).ActualityType);
            Assert.Empty(_sets.GetAllWords(animals.Id));
            Assert.Null(_statistics.GetScoreOrNull(animals.Id));
            Assert.Null(_sets.Find(food.Id));
        }

        [Fact]
        public async Task PicturesAreCachedButErrorPagesAreNot()
        {
            var cache = new MemoryImageCache();
            var handler = new PictureHandler();
            var service = new TrainingSetsService(_sets, _statistics, cache);
            var loadedSets = new List<TrainingSetData>
            {
                new TrainingSetData { Id = Guid.NewGuid(), Name = "animals", PictureUrl = "http://pictures.test/animals.png" },
                new TrainingSetData { Id = Guid.NewGuid(), Name = "food", PictureUrl = "http://pictures.test/missing.png" }
            };

            // Two syncs with the same sets and the same handler, so the request count below covers
            // both.
            var first = await service.GetTrainingSetInfosAsync(new HttpClient(handler), Language.English, loadedSets);
            var second = await service.GetTrainingSetInfosAsync(new HttpClient(handler), Language.English, loadedSets);

            // animals gets its cached path; the 404 for missing.png gives GlobalDefs.ErrorImage
            // instead of a cached file.
            Assert.Equal(new[] { "cache/animals.png", GlobalDefs.ErrorImage }, first.Select(info => info.ImagePath));
            Assert.Equal(first.Select(info => info.ImagePath), second.Select(info => info.ImagePath));
            // Three requests in all: animals only once, because the second sync finds it cached,
            // and missing.png twice, because error pages are never saved.
            Assert.Equal(3, handler.Requests);
            Assert.Equal(new[] { "http://pictures.test/animals.png" }, cache.Saved.Keys);
        }

        /// <summary>
        /// Stands for the caller's image cache.
        /// </summary>
        private class MemoryImageCache : ImageCacheProviderBase
        {
            /// <summary>
            /// Maps each picture URL to the path given back for it; the first test checks its keys.
            /// </summary>
            public readonly Dictionary<string, string> Saved = new Dictionary<string, string>();

            public override bool IsCached(string url) => Saved.ContainsKey(url);

            public override string GetCachedUri(string url) => Saved[url];

            public override Task<string> SaveFromUrlAsync(string url, byte[] bytes)
            {
                // The cached path is cache/ plus the URL's last segment, so a URL ending in
                // animals.png gives cache/animals.png.
                Saved[url] = "cache/" + new Uri(url).Segments.Last();
                return Task.FromResult(Saved[url]);
            }
        }

        /// <summary>
        /// Answers every picture but missing.png, which is a 404 page.
        /// </summary>
        private class PictureHandler : HttpMessageHandler
        {
            /// <summary>
            /// Counts SendAsync calls across every HttpClient that uses this handler.
            /// </summary>
            public int Requests;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests++;
                // A path ending in missing.png gets a 404 and every other path gets a 200, both
                // with the same three-byte body, so only the status tells them apart.
                var status = request.RequestUri.AbsolutePath.EndsWith("missing.png") ? HttpStatusCode.NotFound : HttpStatusCode.OK;
                return Task.FromResult(new HttpResponseMessage(status) { Content = new ByteArrayContent(new byte[] { 1, 2, 3 }) });
            }
        }
    }
}
