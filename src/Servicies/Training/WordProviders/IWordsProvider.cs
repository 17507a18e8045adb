/*
 * Word source for training that keeps a History list and lets callers mark a word as trained.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrettySpeech.Common.DTO;

namespace PrettySpeech.Common.Servicies.Training.WordProviders
{
    public interface IWordsProvider
    {
        List<WordInfo> History { get; }

        Task<WordInfo> GetNextWordAsync();

        Task<bool> IsDataAvailableAsync();

        void SetAsTrained(WordInfo word);
    }
}
