/*
 * Keeps an IWordsListProvider passed in through its constructor; no member here uses it yet.
 */
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Storage.WordsUpdateService
{
    public class WordsUpdateService
    {
        private readonly IWordsListProvider _wordsListProvider;

        public WordsUpdateService(IWordsListProvider wordsListProvider)
        {
            _wordsListProvider = wordsListProvider;
        }
    }
}
