/*
 * Exposes an IWordsProvider as an ITrainingDataProvider by forwarding both calls, so the next word
 * comes back typed as object.
 */
using System.Threading.Tasks;
using PrettySpeech.Common.Servicies.Training.WordProviders;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Speech
{
    public class WordListTrainingDataProvider : ITrainingDataProvider
    {
        private readonly IWordsProvider _wordsProvider;

        public WordListTrainingDataProvider(IWordsProvider wordsProvider)
        {
            _wordsProvider = wordsProvider;
        }
        
        public async Task<object> GetNextDataAsync()
        {
            // With WordsFromListProvider, this returns null once its queue is empty.
            return await _wordsProvider.GetNextWordAsync().ConfigureAwait(false);
        }

        public async Task<bool> IsDataAvailableAsync()
        {
            return await _wordsProvider.IsDataAvailableAsync().ConfigureAwait(false);
        }
    }
}
