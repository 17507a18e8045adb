/*
 * Builds a multiple-choice word quiz from words supplied by derived classes, which decide whether
 * data is available and which words to take. The first word taken is the one asked about, and the
 * rest serve as wrong answers. A coin flip picks whether the question shows the translation or the
 * word itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Quiz;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz
{
    public abstract class WordQuizTrainingDataProviderBase : ITrainingDataProvider
    {
        protected readonly IAppConfig Config;

        protected readonly int AnswersCount;

        protected readonly int MinimalWordsCount;

        protected WordQuizTrainingDataProviderBase(IAppConfig config, int answersCount, int minimalWordsCount)
        {
            Config = config;
            AnswersCount = answersCount;
            MinimalWordsCount = minimalWordsCount;
        }

        private static readonly Random Rnd = new Random();

        public async Task<object> GetNextDataAsync()
        {
            if (!await IsDataAvailableAsync().ConfigureAwait(false))
                return null;

            // Asks for AnswersCount words in the configured training language, which gives one
            // right answer and AnswersCount minus one wrong answers.
            var words = await TakeWordsAsync(AnswersCount, Config.TrainingLanguage).ConfigureAwait(false);
            return CreateQuizData(words);
        }

        public WordQuizData CreateQuizData(List<WordInfo> words)
        {
            // The first word is the right answer, and since the variants keep the words' order, it
            // is also the first variant.
            var theOne = words.First();
            if (Rnd.Next(2) == 1)
            {
                return new WordQuizData(question: theOne.Translation,
                    variantsOfAnswers: words.Select(info => info.Name).ToList(),
                    rightAnswer: theOne.Name);
            }

            return new WordQuizData(question: theOne.Name,
                variantsOfAnswers: words.Select(info => info.Translation).ToList(),
                rightAnswer: theOne.Translation);
        }

        public abstract Task<bool> IsDataAvailableAsync();

        public abstract Task<List<WordInfo>> TakeWordsAsync(int count, Language language);

        /// <summary>
        /// Rejects words whose translation is empty or equals the name ignoring case; for example,
        /// "Taxi" with "taxi" fails.
        /// </summary>
        protected bool IsValidWord(WordInfo wordInfo)
        {
            return !string.Equals(wordInfo.Name, wordInfo.Translation, StringComparison.InvariantCultureIgnoreCase)
                && wordInfo.Translation != string.Empty;
        }
    }
}
