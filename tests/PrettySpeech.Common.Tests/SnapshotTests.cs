/*
 * Checks that the embedded words-list snapshot is read and merged into an empty words database,
 * and that a random word quiz can then draw from the merged words. Each test instance gets its own
 * database path and an English training config. NewService ties that config, the words store, an
 * embedded resource registry and a snapshot file name into one QuizTrainingDataService. Update
 * returns a count, and it is expected to import nothing once the config records the snapshot's
 * update time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Quiz;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using PrettySpeech.Common.Servicies.Storage.WordsUpdateService;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz;
using Xunit;

namespace PrettySpeech.Common.Tests
{
    public class SnapshotTests
    {
        private readonly WordsListRealmProvider _words = new WordsListRealmProvider(TestDb.NewPath());
        private readonly AppConfig _config = new AppConfig { TrainingLanguage = Language.English };

        /// <summary>
        /// The default file name is the real embedded snapshot; passing another name reaches the
        /// path where no resource is found.
        /// </summary>
        private QuizTrainingDataService NewService(string fileName = GlobalDefs.WordsListData.EmbeddedWordsListSnapshotFilename) =>
            new QuizTrainingDataService(_config, _words, new EmbeddedResourcesRegistry(), fileName);

        [Fact]
        public void SnapshotImportMergesIntoTheWordsList()
        {
            var service = NewService();
            // A word stored before the import shows how the merge treats a clash: it must keep its
            // Id and Score of 7 but take the snapshot's translation.
            var house = new WordInfo(Language.English) { Name = "house", Translation = "здание", Score = 7, IsListed = true };
            _words.TryAdd(house);

            var snapshot = service.GetEmbeddedSnapshot();

            Assert.Equal(new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero), service.GetEmbeddedSnapshotUpdateDate());
            // The value Update returns is compared with GlobalDefs.QuizTraining.MinimalWordsCount,
            // while the list itself is expected to end up with exactly as many words as the
            // snapshot.
            Assert.Equal(GlobalDefs.QuizTraining.MinimalWordsCount, service.Update(snapshot));
            // Language.Undefined with both flags false matches every stored word, whatever its
            // language, translation or listing.
            var words = _words.GetAll(new WordsListFilter(Language.Undefined, false, false));
            Assert.Equal(snapshot.Words.Count, words.Count);
            // house is left out here because it is checked on its own below, against the Id and
            // Score it had before the import.
            foreach (var light in snapshot.Words.Where(light => light.Name != "house"))
                Assert.Contains(words, word => word.Name == light.Name && word.Translation == light.Translation
                    && word.Language == Language.English && word.Transcription.SequenceEqual(light.Transcription));
            // water carries two transcriptions, which must survive the import in their order.
            Assert.Contains(words, word => word.Name == "water" && word.Transcription.SequenceEqual(new[] { "ˈwɔːtə", "ˈwɔːtər" }));
            var storedHouse = _words.Find("house", Language.English);
            Assert.Equal((house.Id, 7.0, "дом"), (storedHouse.Id, storedHouse.Score, storedHouse.Translation));

            // Once the snapshot's LastUpdateUtc is recorded as the last update, a second Update of
            // the same snapshot must import nothing and return 0.
            _config.WordsListLastUpdated = snapshot.LastUpdateUtc;
            Assert.Equal(0, service.Update(snapshot));
        }

        [Fact]
        public void MissingSnapshotGivesNull()
        {
            // No embedded resource has this name, so both accessors are expected to return null
            // rather than throw.
            var service = NewService("NoSuchSnapshot.data");

            Assert.Null(service.GetEmbeddedSnapshotUpdateDate());
            Assert.Null(service.GetEmbeddedSnapshot());
        }

        [Fact]
        public async Task RandomWordQuizIsOfferedAfterTheImport()
        {
            var service = NewService();
            service.Update(service.GetEmbeddedSnapshot());
            var quiz = new RandomWordQuizTrainingDataProvider(_words, _config);

            // The filter takes English words that have a valid translation, listed or not.
            TrainingTests.AssertAsksAbout(_words.GetAll(new WordsListFilter(Language.English, true, false)),
                (WordQuizData)await quiz.GetNextDataAsync());

            // Removing the single word night is expected to leave too few words for a quiz, so
            // GetNextDataAsync returns null.
            _words.Remove(_words.Find("night", Language.English).Id);
            Assert.Null(await quiz.GetNextDataAsync());
        }
    }
}
