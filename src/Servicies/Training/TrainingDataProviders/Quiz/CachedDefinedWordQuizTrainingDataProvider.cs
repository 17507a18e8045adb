/*
 * Extends the defined-word quiz provider with a fallback to cached words. Each public method first
 * tries the base implementation, and if that throws, it logs the exception and builds quiz data
 * from WordsCache instead. Cached candidates exclude any word whose Id already appears in
 * WordsProvider.History. A word served from the cache is added to History, so repeated fallbacks
 * move on through the cache. When no fallback can be built, the original exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Servicies.Training.WordProviders;
using PrettySpeech.Common.Servicies.Training.WordsCache;
using System.Linq;
using System.Threading.Tasks;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz
{
    public class CachedDefinedWordQuizTrainingDataProvider : DefinedWordQuizTrainingDataProvider
    {
        protected readonly IWordsCache WordsCache;

        public CachedDefinedWordQuizTrainingDataProvider(IWordsProvider wordsProvider, IWordsCache wordsCache, IAppConfig config) :
            base(wordsProvider, config)
        {
            WordsCache = wordsCache;
        }

        public override async Task<bool> IsDataAvailableAsync()
        {
            try
            {
                return await base.IsDataAvailableAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());

                // Asks for AnswersCount (three) words, so the fallback only needs enough cached
                // words for one set of answers, not MinimalWordsCount.
                var cachedQuizWords = GetCachedQuizWordsOrNull(AnswersCount);

                if (cachedQuizWords == null)
                {
                    // A bare throw rethrows the caught exception with its original stack trace.
                    throw;
                }

               return true;
            }
        }

        public override async Task<List<WordInfo>> TakeWordsAsync(int count, Language language)
        {
            try
            {
                return await base.TakeWordsAsync(count, language).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());

                var cachedQuizWords = GetCachedQuizWordsOrNull(count);

                if (cachedQuizWords == null)
                {
                    throw;
                }

                WordsProvider.SetAsTrained(cachedQuizWords.Value.trainedWord);

                var quizList = cachedQuizWords.Value.quizWords;

                // Puts the trained word first, the same order the base TakeWordsAsync returns.
                quizList.Insert(0, cachedQuizWords.Value.trainedWord);

                return quizList;
            }
        }

        private (WordInfo trainedWord, List<WordInfo> quizWords)? GetCachedQuizWordsOrNull(int count)
        {
            var words =
                WordsCache.All().FindAll(x => IsValidWord(x)).FindAll(info =>
                    !WordsProvider.History.Exists(wordInfo => wordInfo.Id == info.Id));
            
            if (!words.Any())
            {
                return null;
            }

            // With count 3 and five History entries, the trained word is the first candidate and
            // the others are History[0] and History[1]. Otherwise at least three candidates are
            // needed, giving candidates 0, 1 and 2. Two candidates yield null.
            if (count < WordsProvider.History.Count)
            {
                return (words.First(), WordsProvider.History.Take(count - 1).ToList());
            }

            if (count <= words.Count)
            {
                return (words.First(), words.Skip(1).Take(count - 1).ToList());
            }

            return null;
        }
    }
}
