/*
 * Merges a remote words list into the local word store and reads a bundled snapshot in the same
 * shape. Update checks the list's timestamp against Config.WordsListLastUpdated. It then splits
 * the words into those already stored for the same name and language, which take the remote
 * translation and timestamp, and new ones, and sends each group through one BulkInsert call. The
 * snapshot comes from the embedded resource named by EmdeddedFileName: its first line is a date,
 * and each later line is a tab-separated word that TryParseWord turns into a WordInfoLight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrettySpeech.Common.Configuration;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Storage.WordsUpdateService
{
    public class QuizTrainingDataService
    {
        protected readonly IAppConfig Config;
        protected readonly IWordsListProvider WordsListProvider;
        private readonly EmbeddedResourcesRegistry _embeddedResourcesRegistry;
        protected readonly string EmdeddedFileName;

        public QuizTrainingDataService(IAppConfig config, IWordsListProvider wordsListProvider,
            EmbeddedResourcesRegistry embeddedResourcesRegistry, string emdeddedFileName = GlobalDefs.WordsListData.EmbeddedWordsListSnapshotFilename)
        {
            Config = config;
            WordsListProvider = wordsListProvider;
            _embeddedResourcesRegistry = embeddedResourcesRegistry;
            EmdeddedFileName = emdeddedFileName;
        }

        public int Update(WordsListInfo wordsList)
        {
            // Returns 0 when the stored time is equal to or later than the list's UTC time, so a
            // list with the same timestamp is not applied again.
            if (Config.WordsListLastUpdated >= wordsList.LastUpdateUtc.ToUniversalTime())
                return 0;

            var listToInsert = new List<WordInfo>();
            var listToUpdate = new List<WordInfo>();

            foreach (var wordFromRemote in wordsList.Words)
            {
                // IsExist must come first because Find uses Single and throws for a missing word.
                if (WordsListProvider.IsExist(wordFromRemote.Name, wordFromRemote.Language))
                {
                    var wordFromProvider = WordsListProvider.Find(wordFromRemote.Name, wordFromRemote.Language);
                    wordFromProvider.Translation = wordFromRemote.Translation;
                    wordFromProvider.LastUpdated = wordsList.LastUpdateUtc.ToUniversalTime();
                    listToUpdate.Add(wordFromProvider);
                    continue;
                }

                // The Id stays unset because BulkInsert in insert mode generates a new Guid for
                // each word.
                var wordFromWordsInfoLight = new WordInfo(
                    Enums.Language.Undefined
                );
                wordFromWordsInfoLight.Language = wordFromRemote.Language;
                wordFromWordsInfoLight.Name = wordFromRemote.Name;
                wordFromWordsInfoLight.Transcription = wordFromRemote.Transcription;
                wordFromWordsInfoLight.Translation = wordFromRemote.Translation;
                wordFromWordsInfoLight.LastUpdated = wordsList.LastUpdateUtc.ToUniversalTime();
                listToInsert.Add(wordFromWordsInfoLight);
            }

            // Updates are keyed by the Ids that Find returned. An InvalidOperationException from
            // BulkInsert propagates out of Update, while other failures only lower the counts.
            int updateCount = WordsListProvider.BulkInsert(listToUpdate, true);
            int insertCount = WordsListProvider.BulkInsert(listToInsert);

            return insertCount + updateCount;
        }

        public DateTimeOffset? GetEmbeddedSnapshotUpdateDate()
        {
            using (var stream = GetEmbeddedFileStream())
            {
                if (stream is null)
                    return null;

                // Only the first line is read. A missing resource or an unparsable date gives
                // null.
                using (var reader = new StreamReader(stream))
                    if (DateTimeOffset.TryParse(reader.ReadLine(), out var date))
                        return date;
            }

            return null;
        }

        public WordsListInfo? GetEmbeddedSnapshot()
        {
            var snapshot = new WordsListInfo();

            using (var stream = GetEmbeddedFileStream())
            {
                if (stream is null)
                    return null;

                using (var reader = new StreamReader(stream))
                {
                    if (!DateTimeOffset.TryParse(reader.ReadLine(), out var lastUpdated))
                        return null;

                    snapshot.LastUpdateUtc = lastUpdated.ToUniversalTime();

                    // Inverts LanguageCodes so the codes read from the file map back to Language
                    // values. ToDictionary throws if two languages share a code.
                    var codes = GlobalDefs.LanguagesDirectory.LanguageCodes
                        .ToDictionary(pair => pair.Value, pair => pair.Key);

                    // Lines that fail to parse are skipped rather than ending the read.
                    while (!reader.EndOfStream)
                        if (TryParseWord(reader.ReadLine(), codes, out var parsedWord))
                            snapshot.Words.Add(parsedWord);
                }
            }

            return snapshot;
        }

        protected bool TryParseWord(string line, Dictionary<string, Enums.Language> codes,
            out WordInfoLight parsedWord)
        {
            try
            {
                // Fields used: 0 name, 1 translation, 2 language code, and 4 transcription split
                // on commas, so a last field of "x,y" gives ["x","y"]; field 3 is ignored. Fewer
                // than five fields, an unknown code or a null line throws here and ends in false.
                var wordParams = line.Split('\t');

                parsedWord = new WordInfoLight()
                {
                    Name = wordParams[0],
                    Translation = wordParams[1],
                    Language = codes[wordParams[2]],
                    Transcription = wordParams[4].Split(','),
                };

                return true;
            }
            catch
            {
                parsedWord = null;
                return false;
            }
        }

        public Stream GetEmbeddedFileStream()
        {
            // Both snapshot readers treat a null stream as "no snapshot".
            return _embeddedResourcesRegistry.SearchFile(EmdeddedFileName);
        }
    }
}
