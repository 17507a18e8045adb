/*
 * Exercises the words list, training set and statistics stores, each on a fresh database file, and
 * the upgrade of a file in an old schema. Words written through one provider are read back through
 * a second provider opened on the same path. The tests also pin down the return values for
 * duplicate, unknown and repeated operations, which callers depend on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Entities;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage;
using PrettySpeech.Common.Servicies.Storage.Statistics;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using Xunit;

namespace PrettySpeech.Common.Tests
{
    public class StorageTests
    {
        [Fact]
        public void WordsListStoresFiltersAndRemovesWords()
        {
            var path = TestDb.NewPath();
            var provider = new WordsListRealmProvider(path);
            var cat = new WordInfo(Language.English) { Name = "cat", Translation = "кошка", Transcription = new[] { "kæt" }, IsListed = true };
            var sun = new WordInfo(Language.English) { Name = "sun", Translation = "солнце", IsListed = true };
            // TryAdd returns the Id of the stored word, which is the Id the WordInfo already
            // carried.
            var catId = provider.TryAdd(cat);
            Assert.Equal(cat.Id, catId);
            // BulkInsert returns how many words it stored: three here, one with an empty
            // translation and one Russian.
            Assert.Equal(3, provider.BulkInsert(new[]
            {
                sun,
                new WordInfo(Language.English) { Name = "dog", Translation = string.Empty, IsListed = true },
                new WordInfo(Language.Russian) { Name = "дом", Translation = "house", IsListed = true }
            }));
            cat.Translation = "кот";
            cat.Score = 5;
            // With isUpdate true, TryAdd overwrites the stored cat and returns its Id; for a word
            // that is not stored it returns null instead of adding it.
            Assert.Equal(cat.Id, provider.TryAdd(cat, isUpdate: true));
            Assert.Null(provider.TryAdd(new WordInfo(Language.English) { Name = "new" }, isUpdate: true));
            // The test expects BulkInsert to throw InvalidOperationException when its second
            // argument is true and it is given this unnamed word.
            Assert.Throws<InvalidOperationException>(() => provider.BulkInsert(new[] { new WordInfo(Language.English) }, true));
            // UnlistWord keeps sun stored but hides it from filters that ask only for listed
            // words, as the checks below show.
            provider.UnlistWord(sun.Id);

            var reopened = new WordsListRealmProvider(path);
            // Names are sorted, so the checks do not depend on the order in which the store
            // returns words.
            string[] Names(Language language, bool onlyValidTranslation, bool onlyListed) => reopened
                .GetAll(new WordsListFilter(language, onlyValidTranslation, onlyListed)).Select(word => word.Name).OrderBy(name => name).ToArray();
            // Four words are counted (cat, sun, dog and дом), because Language.Undefined covers
            // both languages and the unlisted sun.
            Assert.Equal(4, reopened.Count(new WordsListFilter(Language.Undefined, false, false)));
            // English, valid translation and listed: dog drops out for its empty translation and
            // sun because it was unlisted.
            Assert.Equal(new[] { "cat" }, Names(Language.English, true, true));
            Assert.Equal(new[] { "cat", "dog" }, Names(Language.English, false, true));
            Assert.Equal(new[] { "cat", "sun" }, Names(Language.English, true, false));
            var stored = reopened.Find("cat", Language.English);
            // The update kept cat's Id and replaced its translation and score, and the single
            // transcription kæt is still stored.
            Assert.Equal((cat.Id, "кот", 5.0, "kæt"), (stored.Id, stored.Translation, stored.Score, stored.Transcription.Single()));
            // Lookups are made per language: дом is stored only as a Russian word.
            Assert.True(reopened.IsExist("дом", Language.Russian));
            Assert.False(reopened.IsExist("дом", Language.English));

            reopened.Remove(cat.Id);
            Assert.False(reopened.IsExist("cat", Language.English));
        }

        [Fact]
        public async Task TrainingSetsKeepTheirWordLinks()
        {
            var path = TestDb.NewPath();
            var words = new WordsListRealmProvider(path);
            var sets = new TrainingSetsRealmProvider(path);
            var animals = new TrainingSetInfo(Guid.NewGuid(), "animals", "Animals", "animals.png", DateTimeOffset.UtcNow,
                TrainingSetActualityType.New, Language.English);
            // A second add with isUpdate false returns false for a set that is already stored.
            Assert.True(await sets.TryAddOrUpdateAsync(animals, false));
            Assert.False(await sets.TryAddOrUpdateAsync(animals, false));
            // This Italian set has no picture and no date; it must not appear among the English
            // sets below.
            Assert.True(await sets.TryAddOrUpdateAsync(new TrainingSetInfo(Guid.NewGuid(), "casa", "Casa", null, null,
                TrainingSetActualityType.New, Language.Italian), false));
            var cat = new WordInfo(Language.English) { Name = "cat", Translation = "кот" };
            words.TryAdd(cat);
            Assert.True(await sets.TryLinkWordToSetAsync(animals.TrainingId, cat));
            // Linking the same word a second time still returns true, while linking to an unknown
            // set id returns false.
            Assert.True(await sets.TryLinkWordToSetAsync(animals.TrainingId, cat));
            Assert.False(await sets.TryLinkWordToSetAsync(Guid.NewGuid(), cat));

            animals.Caption = "Zoo";
            animals.ActualityType = TrainingSetActualityType.Trainied;
            // With isUpdate true the stored caption and actuality type are overwritten.
            Assert.True(await sets.TryAddOrUpdateAsync(animals, true));
            // Single shows both that the Italian set is filtered out and that the update did not
            // add a second English set.
            var stored = Assert.Single(sets.GetAll(Language.English));
            Assert.Equal((animals.TrainingId, "Zoo", TrainingSetActualityType.Trainied), (stored.TrainingId, stored.Caption, stored.ActualityType));
            Assert.Equal("cat", Assert.Single(sets.GetAllWords(animals.TrainingId)).Name);

            // Clearing a set removes only its word links; the word itself stays in the words list.
            Assert.True(await sets.TryClearAllWordsAsync(animals.TrainingId));
            Assert.Empty(sets.GetAllWords(animals.TrainingId));
            Assert.True(words.IsExist("cat", Language.English));
            Assert.True(await sets.TryRemoveAsync(animals.TrainingId));
            Assert.Null(sets.Find(animals.TrainingId));
            // Removing a set that is already gone returns false.
            Assert.False(await sets.TryRemoveAsync(animals.TrainingId));
        }

        [Fact]
        public void StatisticsKeepOneRecordPerTraining()
        {
            var statistics = new TrainingStatisticsRealmProvider(TestDb.NewPath(), false);
            var id = Guid.NewGuid();
            var actuality = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero);
            Assert.Null(statistics.GetScoreOrNull(id));
            statistics.Save(id, 0.5, null);
            // The second Save replaces the first one: the score 0.8 and the actuality date take
            // the place of 0.5 and null.
            statistics.Save(id, 0.8, actuality);
            Assert.Equal(0.8, statistics.GetScoreOrNull(id));
            Assert.Equal(actuality, statistics.GetActualityUtcIfExist(id));

            statistics.Remove(id);
            // Removing an id that is already gone must not throw.
            statistics.Remove(id);
            Assert.Null(statistics.GetScoreOrNull(id));
        }

        [Fact]
        public void OldFileIsUpgradedOnce()
        {
            var path = TestDb.NewPath();
            // Two words in schema version 0, with no Id or IsListed fields; the test reads
            // LanguageId 1 back as Language.English.
            File.WriteAllText(path, @"{""SchemaVersion"": 0, ""Objects"": {""Word"": [
                {""Name"": ""cat"", ""Translation"": ""кот"", ""Transcription"": ""kæt"", ""LanguageId"": 1},
                {""Name"": ""Roma"", ""Translation"": ""Roma"", ""LanguageId"": 2}]}}");

            Guid catId;
            // Opening the file through RealmConfigurationsFactory.GetRealm is what upgrades it.
            using (var realm = RealmConfigurationsFactory.GetRealm(path))
            {
                var words = realm.All<Word>().ToList();
                // Each upgraded word must receive a Guid Id that parses, and the two ids must
                // differ.
                Assert.Equal(2, words.Select(word => Guid.Parse(word.Id)).Distinct().Count());
                Assert.All(words, word => Assert.True(word.IsListed));
                // Roma's translation, equal to its name in the old file, is expected to be empty
                // after the upgrade.
                Assert.Equal(string.Empty, words.Single(word => word.Name == "Roma").Translation);
                var cat = words.Single(word => word.Name == "cat");
                // The old single-string transcription of cat is expected to read back as null on
                // the raw object.
                Assert.Equal(("кот", null, Language.English), (cat.Translation, cat.Transcription, (Language)cat.LanguageId));
                catId = Guid.Parse(cat.Id);
            }

            // A later opening through the provider finds the same Id, so the upgrade does not run
            // again and give out new ids.
            Assert.Equal(catId, new WordsListRealmProvider(path).Find("cat", Language.English).Id);
        }
    }
}
