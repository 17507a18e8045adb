using System;
using System.Collections.Generic;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Servicies.Training.WordProviders;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz
{
    public class DefinedWordQuizTrainingDataProvider : WordQuizTrainingDataProviderBase
    {
        protected readonly IWordsProvider WordsProvider;
        public DefinedWordQuizTrainingDataProvider(IWordsProvider wordsProvider, IAppConfig config)
            : base(config, GlobalDefs.QuizTraining.AnswersCount, GlobalDefs.QuizTraining.MinimalWordsCount)
        {
            WordsProvider = wordsProvider;
        }

        public override async Task<bool> IsDataAvailableAsync()
        {
            // Needs at least MinimalWordsCount - 1 words in History (19 with the defaults) and
            // more than AnswersCount valid ones.
            return await WordsProvider.IsDataAvailableAsync().ConfigureAwait(false) &&
                   WordsProvider.History.Count >= MinimalWordsCount - 1 &&
                   WordsProvider.History.Count(IsValidWord) > AnswersCount;
        }

        public override async Task<List<WordInfo>> TakeWordsAsync(int count, Language language)
        {
            // Taking the next word also adds it to History, as its last word.
            var trainedWord = await WordsProvider.GetNextWordAsync().ConfigureAwait(false);

            if (!IsValidWord(trainedWord))
            {
                throw new InvalidOperationException($"Word {trainedWord.Name} is invalid");
            }

            var history = WordsProvider.History.Where(IsValidWord).ToList();

            // The last count valid words, the trained word first as CreateQuizData expects; if fewer
            // are valid, Skip takes a negative count and returns them all.
            return history.Skip(history.Count - count).Reverse().ToList();
        }
    }
}
