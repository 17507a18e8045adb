/*
 * Runs a console demo against the database file named by the first argument. It opens a words list
 * on that file, passes the quiz service's embedded snapshot to its Update, prints the word count,
 * then prints one quiz from the random quiz provider. When a second argument gives an API address,
 * it also prints one word from the random training data provider, which reads through an
 * ApiExchanger built over that address.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Quiz;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Api;
using PrettySpeech.Common.Servicies.Storage;
using PrettySpeech.Common.Servicies.Storage.WordsList;
using PrettySpeech.Common.Servicies.Storage.WordsUpdateService;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Quiz;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Speech;

namespace PrettySpeech.Example
{
    /// <summary>
    /// Does what the app does at its start: imports the bundled words list, then trains a little.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            // Returns before any file is opened when no database path is given.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: PrettySpeech.Example <db file> [words API address]");
                return;
            }

            var config = new AppConfig { TrainingLanguage = Language.English };
            var wordsList = new WordsListRealmProvider(args[0]);
            var snapshotService = new QuizTrainingDataService(config, wordsList, new EmbeddedResourcesRegistry());
            snapshotService.Update(snapshotService.GetEmbeddedSnapshot());
            Console.WriteLine($"Words in the list: {wordsList.Count(new WordsListFilter(Language.Undefined, false, false))}");

            // GetNextDataAsync returns object, so the explicit cast throws InvalidCastException if
            // another type comes back.
            var quiz = (WordQuizData)await new RandomWordQuizTrainingDataProvider(wordsList, config).GetNextDataAsync();
            Console.WriteLine($"Quiz: {quiz.Question}?");
            Console.WriteLine($"Variants: {string.Join(", ", quiz.VariantsOfAnswers)}");
            Console.WriteLine($"Right answer: {quiz.RightAnswer}");

            if (args.Length > 1)
            {
                var api = new ApiExchanger(new HttpClient { BaseAddress = new Uri(args[1]) });
                var word = (WordInfo)await new RandomTrainingDataProvider(api, config, wordsList).GetNextDataAsync();
                Console.WriteLine($"Random word: {word.Name} [{string.Join(", ", word.Transcription)}] {word.Translation}");
            }
        }
    }
}
