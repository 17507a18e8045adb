/*
 * Serves a fixed array of words one at a time, in array order, through a queue. It fills in
 * translation and transcription from the API when needed, saves updated words to the words list
 * and records every served word in History. Once the queue is empty, GetNextWordAsync returns
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Api;
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Training.WordProviders
{
    public class WordsFromListProvider : IWordsProvider
    {
        private readonly ApiExchanger _api;
        private readonly IWordsListProvider _wordsProvider;
        private readonly Queue<WordInfo> _trainingQueue;

        public List<WordInfo> History { get; }

        public WordsFromListProvider(ApiExchanger api, IWordsListProvider wordsProvider, WordInfo[] words)
        {
            History = new List<WordInfo>();
            _api = api;
            _wordsProvider = wordsProvider;
            // The queue is filled once here, and duplicates in the array are served more than
            // once.
            _trainingQueue = new Queue<WordInfo>(words);
        }

        public async Task<WordInfo> GetNextWordAsync()
        {
            if (!await IsDataAvailableAsync().ConfigureAwait(false))
            {
                return null;
            }

            var nextWord = _trainingQueue.Dequeue();

            var loadedWord = await LoadWordIfNeededAsync(nextWord).ConfigureAwait(false);

            SetAsTrained(loadedWord);

            return loadedWord;
        }

        public Task<bool> IsDataAvailableAsync()
        {
            return Task.FromResult(_trainingQueue.Any());
        }

        public void SetAsTrained(WordInfo word)
        {
            History.Add(word);
        }

        private async Task<WordInfo> LoadWordIfNeededAsync(WordInfo listedWord)
        {
            // A word counts as loaded when Transcription holds at least one element; a null
            // Transcription counts as not loaded.
            var isWordLoaded = listedWord.Transcription?.Any() ?? false;

            // With EnableLoadingWordDuringTraining set, the API is asked even for loaded words.
            if (isWordLoaded && !FeatureFlags.EnableLoadingWordDuringTraining)
            {
                return listedWord;
            }

            var loadedWord = await _api.GetWordDataAsync(listedWord.Name, listedWord.Language).ConfigureAwait(false);

            if (loadedWord == null)
            {
                // If the API returns nothing, the word is returned unchanged and nothing is saved,
                // but the caller still adds it to History.
                return listedWord;
            }

            listedWord.Translation = loadedWord.Translation;
            listedWord.Transcription = loadedWord.Transcription;
            
            _wordsProvider.TryAdd(listedWord, true);

            return listedWord;
        }
    }
}
