/*
 * Runs the training data providers and quizzes against a words API server that the fixture starts
 * once for the whole class, while each test instance gets its own database. Providers draw words
 * from a given list, from a training set or at random from the API, and the tests check which
 * words get stored, updated or linked along the way. The quiz tests check which words a quiz may
 * ask about, including a cached quiz whose API is unreachable. AssertAsksAbout is internal so that
 * SnapshotTests can check quizzes the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.DTO.Quiz;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Api;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Speech;
using PrettySpeech.Common.Servicies.Training.WordProviders;
using PrettySpeech.Common.Servicies.Training.WordsCache;
using Xunit;

namespace PrettySpeech.Common.Tests
{
    public class TrainingTests : IClassFixture<WordsApiFixture>
    {
        /// <summary>
        /// Comes from the class fixture, so every test in the class talks to the same running
        /// server.
        /// </summary>
        private readonly ApiExchanger _api;
        private readonly WordsListRealmProvider _words;
        private readonly TrainingSetsRealmProvider _sets;
        private readonly AppConfig _config = new AppConfig { TrainingLanguage = Language.English };
        private readonly TrainingSetInfo _animals = new TrainingSetInfo(Guid.NewGuid(), "animals", "Animals", null, null,
            TrainingSetActualityType.New, Language.English);

        public TrainingTests(WordsApiFixture wordsApi)
        {
            _api = wordsApi.Api;
            var path = TestDb.NewPath();
            _words = new WordsListRealmProvider(path);
            _sets = new TrainingSetsRealmProvider(path);
        }

        [Fact]
        public async Task WordListTrainingLoadsMissingTranscriptions()
        {
            _words.BulkInsert(new[]
            {
                new WordInfo(Language.English) { Name = "sun", Translation = "солнышко", Transcription = new[] { "sʌn" }, IsListed = true },
                new WordInfo(Language.English) { Name = "cat", Translation = "кошка", IsListed = true },
                new WordInfo(Language.English) { Name = "zebra", Translation = "зебра", IsListed = true }
            });
            // Valid translation and listed: all three inserted words match.
            var listedWords = _words.GetAll(new WordsListFilter(Language.English, true, true)).ToArray();
            var provider = new WordListTrainingDataProvider(new WordsFromListProvider(_api, _words, listedWords));

            var trained = new List<WordInfo>();
            // The loop stops when IsDataAvailableAsync turns false; a further GetNextDataAsync
            // must then return null.
            while (await provider.IsDataAvailableAsync())
                trained.Add((WordInfo)await provider.GetNextDataAsync());

            // Words come out in list order. sun, which already had a transcription, keeps its own
            // translation. cat, which had none, is stored with the API's translation and
            // transcription. zebra ends with an empty transcription.
            Assert.Equal(new[] { "sun", "cat", "zebra" }, trained.Select(word => word.Name));
            Assert.Equal("солнышко", trained[0].Translation);
            Assert.Empty(trained[2].Transcription);
            var cat = _words.Find("cat", Language.English);
            Assert.Equal(("кот", "kæt"), (cat.Translation, cat.Transcription.Single()));
            Assert.Null(await provider.GetNextDataAsync());
        }

        [Fact]
        public async Task SetTrainingStoresAndLinksEachWord()
        {
            await _sets.TryAddOrUpdateAsync(_animals, false);
            // The provider gets its words from the API by the set's details. Each word it yields
            // must be stored and linked to the set in the order it was given out.
            var provider = new SetsTrainingDataProvider(new WordsFromSetProvider(_animals, _sets, _words, _api, _config));

            var trained = new List<string>();
            while (await provider.IsDataAvailableAsync())
                trained.Add(((WordInfo)await provider.GetNextDataAsync()).Name);

            Assert.Equal(new[] { "cat", "dog", "horse" }, trained);
            Assert.Equal(trained, _sets.GetAllWords(_animals.TrainingId).Select(word => word.Name));
            // dog is stored with both transcriptions, in order.
            Assert.Equal(new[] { "dɒɡ", "dɔːɡ" }, _words.Find("dog", Language.English).Transcription);
            Assert.Null(await provider.GetNextDataAsync());
            Assert.False(await provider.IsDataAvailableAsync());
        }

        [Fact]
        public async Task RandomTrainingStoresEachWordOnce()
        {
            var provider = new RandomTrainingDataProvider(_api, new AppConfig { TrainingLanguage = Language.Italian }, _words);

            var first = (WordInfo)await provider.GetNextDataAsync();
            var second = (WordInfo)await provider.GetNextDataAsync();

            // Two random picks in Italian both give casa with the same Id, and only one word ends
            // up stored.
            Assert.Equal(("casa", "дом", first.Id), (second.Name, second.Translation, second.Id));
            Assert.Equal(1, _words.Count(new WordsListFilter(Language.Undefined, false, false)));
        }

        [Fact]
        public async Task DefinedWordQuizAsksAboutTheWordJustTaken()
        {
            // Twenty-one words, word1 to word21. They are not in the database; the list provider
            // hands them out in order.
            var words = Enumerable.Range(1, 21).Select(i => new WordInfo(Language.English)
                { Name = $"word{i}", Translation = $"слово{i}", Transcription = new[] { "wɜːd" } }).ToArray();
            var wordsProvider = new WordsFromListProvider(_api, _words, words);
            var quiz = new DefinedWordQuizTrainingDataProvider(wordsProvider, _config);
            // With 18 words taken, the quiz is expected to return null.
            for (var i = 0; i < 18; i++)
                await wordsProvider.GetNextWordAsync();
            Assert.Null(await quiz.GetNextDataAsync());

            await wordsProvider.GetNextWordAsync();
            var data = (WordQuizData)await quiz.GetNextDataAsync();

            // After a 19th word is taken, the quiz is expected to ask about words[19] (word20),
            // with every variant drawn from word18 to word20.
            AssertAsksAbout(words.Skip(19).Take(1), data);
            Assert.All(data.VariantsOfAnswers, variant => Assert.Contains(words.Skip(17).Take(3), word => word.Name == variant || word.Translation == variant));
        }

        [Fact]
        public async Task CachedQuizFallsBackOnStoredWordsWhenTheApiIsDown()
        {
            // The API points at a free port with nothing listening, so every call to it fails.
            var api = WordsApiFixture.Unreachable();
            await _sets.TryAddOrUpdateAsync(_animals, false);
            // The filter factory limits the list cache to English words with a valid translation.
            var listCache = new PersistentWordsCache(_words, () => new WordsListFilter(Language.English, true, false));
            var setCache = new SetsWordsCache(_animals, _sets, _words);
            listCache.Put(new WordData { Word = "sun", Translation = "солнце" }, Language.English);
            listCache.Put(new WordData { Word = "tree", Translation = "дерево" }, Language.English);
            foreach (var (name, translation) in new[] { ("cat", "кот"), ("dog", "собака"), ("horse", "лошадь") })
                setCache.Put(new WordData { Word = name, Translation = translation }, Language.English);

            // Both quizzes use the same set word provider with the dead API and differ only in
            // their cache, so each question must come from the words that cache stored.
            var fromList = new CachedDefinedWordQuizTrainingDataProvider(new WordsFromSetProvider(_animals, _sets, _words, api, _config), listCache, _config);
            var fromSet = new CachedDefinedWordQuizTrainingDataProvider(new WordsFromSetProvider(_animals, _sets, _words, api, _config), setCache, _config);

            AssertAsksAbout(_words.GetAll(new WordsListFilter(Language.English, true, false)), (WordQuizData)await fromList.GetNextDataAsync());
            var setWords = _sets.GetAllWords(_animals.TrainingId);
            var setQuiz = (WordQuizData)await fromSet.GetNextDataAsync();
            AssertAsksAbout(setWords, setQuiz);
            // Every variant of the set quiz must be a name or translation of a word linked to the
            // set.
            Assert.All(setQuiz.VariantsOfAnswers, variant => Assert.Contains(setWords, word => word.Name == variant || word.Translation == variant));
        }

        /// <summary>
        /// The question names one of the words, the right answer is its other side and one of the
        /// three variants.
        /// </summary>
        internal static void AssertAsksAbout(IEnumerable<WordInfo> words, WordQuizData quiz)
        {
            // Either direction counts: the question can be the name and the answer the
            // translation, or the other way round. Single also fails if more than one stored word
            // matches.
            Assert.Single(words, word => word.Name == quiz.Question && word.Translation == quiz.RightAnswer
                || word.Translation == quiz.Question && word.Name == quiz.RightAnswer);
            // The quiz must offer exactly GlobalDefs.QuizTraining.AnswersCount variants, and the
            // right answer must be one of them.
            Assert.Equal(GlobalDefs.QuizTraining.AnswersCount, quiz.VariantsOfAnswers.Count);
            Assert.Contains(quiz.RightAnswer, quiz.VariantsOfAnswers);
        }
    }
}
