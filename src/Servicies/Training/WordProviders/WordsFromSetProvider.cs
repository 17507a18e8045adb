/*
 * Walks a training set held behind the API one index at a time. Each load asks the API for the
 * word at _index and upserts it into the words list; GetNextWordAsync then adds it to History and
 * links it to the set. IsDataAvailableAsync and GetNextWordAsync each load the same index, so
 * checking and then taking a word calls the API twice for it. A null response ends the set for
 * availability checks, and a positive session limit from FeatureFlags caps how many words are
 * served.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Api;
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Training.WordProviders
{
    public class WordsFromSetProvider : IWordsProvider
    {
        private readonly TrainingSetInfo _setInfo;
        private readonly ITrainingSetsProvider _trainingSetsProvider;
        private readonly IWordsListProvider _wordsProvider;
        private readonly ApiExchanger _api;
        private readonly AppConfig _config;

        /// <summary>
        /// _isTrainingFinished becomes true on the first null load. _index is the next set
        /// position; it starts at 0 and advances only after a successful load.
        /// </summary>
        private bool _isTrainingFinished;
        private int _index;

        public List<WordInfo> History { get; }

        public WordsFromSetProvider(TrainingSetInfo setInfo, ITrainingSetsProvider trainingSetsProvider, IWordsListProvider wordsProvider, ApiExchanger api, AppConfig config)
        {
            _setInfo = setInfo;
            _trainingSetsProvider = trainingSetsProvider;
            _wordsProvider = wordsProvider;
            _api = api;
            _config = config;

            History = new List<WordInfo>();
        }

        public async Task<WordInfo> GetNextWordAsync()
        {
            var language = _config.TrainingLanguage;

            var loadedWord = await LoadWordAsync(_setInfo.Name, _index, language).ConfigureAwait(false);

            if (loadedWord == null)
            {
                _isTrainingFinished = true;
                return null;
            }

             _index++;
            
            SetAsTrained(loadedWord);
            
            // A failed link is only logged; the word is still returned and stays in History.
            if (!await _trainingSetsProvider.TryLinkWordToSetAsync(_setInfo.TrainingId, loadedWord).ConfigureAwait(false))
            {
                Trace.TraceError($"Could not link word {loadedWord.Name} to set {_setInfo.Name}");
            }

            return loadedWord;
        }

        public async Task<bool> IsDataAvailableAsync()
        {
            // After the set ends, or once the session limit is passed, this returns false without
            // asking the API.
            if (_isTrainingFinished || FeatureFlags.TrainingSetWordsLimitInSession > 0 && _index > FeatureFlags.TrainingSetWordsLimitInSession)
            {
                // && binds tighter than ||, so the limit applies only when it is positive. With a
                // limit of 10, indices 0 to 10 are served (eleven words) before _index reaches 11
                // and exceeds it.
                return false;
            }

            var language = _config.TrainingLanguage;

            // This check also writes the fetched word into the words list, since LoadWordAsync
            // upserts it.
            var data = await LoadWordAsync(_setInfo.Name, _index, language).ConfigureAwait(false);
            return data != null;
        }

        public void SetAsTrained(WordInfo word)
        {
            History.Add(word);
        }

        private async Task<WordInfo> LoadWordAsync(string setName, int index, Language language)
        {
            WordData wordData = await _api.GetWordByIndexAsync(setName, index, language).ConfigureAwait(false);

            if (wordData == null)
            {
                return null;
            }

            if (_wordsProvider.IsExist(wordData.Word, language))
            {
                var existedWord = _wordsProvider.Find(wordData.Word, language);
                existedWord.Transcription = wordData.Transcription;
                existedWord.Translation = wordData.Translation;

                _wordsProvider.TryAdd(existedWord, true);

                return existedWord;
            }


            // The initializer replaces the Undefined language from the constructor with the
            // training language.
            var newWord = new WordInfo(Language.Undefined)
            {
                Id = System.Guid.Empty,
                Name = wordData.Word,
                Language = language,
                Score = default,
                IsListed = false,
                Translation = wordData.Translation,
                Transcription = wordData.Transcription
            };

            _wordsProvider.TryAdd(newWord, false);

            return newWord;
        }
    }
}
