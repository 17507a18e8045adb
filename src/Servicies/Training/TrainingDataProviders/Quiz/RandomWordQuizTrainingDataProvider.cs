/*
 * Builds a quiz from a random contiguous run of stored words, filtered by language, and moves the
 * first word that passes IsValidWord to the front as the trained word. Availability uses the
 * configured training language, while TakeWordsAsync uses its language argument.
 */
using PrettySpeech.Common.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz
{
    public class RandomWordQuizTrainingDataProvider : WordQuizTrainingDataProviderBase
    {
        public RandomWordQuizTrainingDataProvider(IWordsListProvider wordsListProvider, IAppConfig config)
            : base(config,  GlobalDefs.QuizTraining.AnswersCount, GlobalDefs.QuizTraining.MinimalWordsCount)
        {
            _wordsListProvider = wordsListProvider;
        }

        public override Task<bool> IsDataAvailableAsync()
        {
            var wordsListFilter = new WordsListFilter(Config.TrainingLanguage, true, false);

            var totalCount = _wordsListProvider.Count(wordsListFilter);

            return Task.FromResult(totalCount >= MinimalWordsCount);
        }

        public override Task<List<WordInfo>> TakeWordsAsync(int count, Language language)
        {
            var wordsListFilter = new WordsListFilter(language, true, false);

            var totalCount = _wordsListProvider.Count(wordsListFilter);

            // Random.Next excludes its upper bound, so with 20 words and count 3 the start is 0 to
            // 17 and Take gets three words. If totalCount is below count − 1, the upper bound
            // drops under zero and Next throws ArgumentOutOfRangeException.
            var startIndex = Rnd.Next(0, totalCount - count + 1);

            var words = _wordsListProvider.GetAll(wordsListFilter).Skip(startIndex).Take(count).ToList();

            var trainedWord = words.FirstOrDefault(IsValidWord);

            if (trainedWord == null)
            {
                throw new InvalidOperationException($"All words are invalid: {string.Join(", ", words.Select(info => info.Name))}");
            }

            // If the first word is already valid, the list is returned as is; otherwise the
            // trained word is removed and reinserted at index 0.
            if (words.First() == trainedWord)
            {
                return Task.FromResult(words);
            }
            
            words.Remove(trainedWord);
            words.Insert(0, trainedWord);

            return Task.FromResult(words);
        }

        private static readonly Random Rnd = new Random();
        private readonly IWordsListProvider _wordsListProvider;
    }
}
