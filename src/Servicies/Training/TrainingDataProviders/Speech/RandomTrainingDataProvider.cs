/*
 * Supplies speech training data by fetching a random word for the configured training language
 * from the API, turning it into a WordInfo and saving it in the words list before returning it. A
 * null API response gives null, and IsDataAvailableAsync reports true without asking the API.
 */
using System.Threading.Tasks;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Api;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using PrettySpeech.Common.Servicies.Training.WordsCache;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Speech
{
    public class RandomTrainingDataProvider : ITrainingDataProvider
    {
        private readonly ApiExchanger _api;
        private readonly AppConfig _config;
        private readonly IWordsListProvider _wordsProvider;

        public RandomTrainingDataProvider(ApiExchanger api, AppConfig config, IWordsListProvider wordsProvider)
        {
            _api = api;
            _config = config;
            _wordsProvider = wordsProvider;
        }
        
        public async Task<object> GetNextDataAsync()
        {
            var data = await _api.GetRandomWordDataAsync(_config.TrainingLanguage).ConfigureAwait(false);

            if (data == null)
            {
                return null;
            }
            
            // The object initializer runs after the constructor, so Language ends up as the
            // training language rather than Language.Undefined.
            var loadedWord = new WordInfo(Language.Undefined)
            {
                Id = System.Guid.Empty,
                Name = data.Word,
                Language = _config.TrainingLanguage,
                Score = default,
                IsListed = false,
                Translation = data.Translation,
                Transcription = data.Transcription
            };
            
            return CacheWord(loadedWord);
        }

        public Task<bool> IsDataAvailableAsync()
        {
            return Task.FromResult(true);
        }
        
        private WordInfo CacheWord(WordInfo loadedWord)
        {
            // A word already in the list keeps its stored instance, so its Id, score and listing
            // stay and only transcription and translation are replaced. The caller gets that
            // stored instance, not the freshly built one.
            if (_wordsProvider.IsExist(loadedWord.Name, loadedWord.Language))
            {
                var existedWord = _wordsProvider.Find(loadedWord.Name, loadedWord.Language);
                existedWord.Transcription = loadedWord.Transcription;
                existedWord.Translation = loadedWord.Translation;

                _wordsProvider.TryAdd(existedWord, true);

                return existedWord;
            }

            _wordsProvider.TryAdd(loadedWord, false);

            return loadedWord;
        }
    }
}
