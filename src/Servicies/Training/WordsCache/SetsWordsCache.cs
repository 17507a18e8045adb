/*
 * Implements a words cache scoped to one training set. Put upserts the word into the words list
 * and then links it to the set. All returns only the words linked to the set's TrainingId, not the
 * whole list. PutWordInCache updates an existing word or creates a new one, the same way the other
 * word stores do.
 */
using System;
using System.Collections.Generic;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Training.WordsCache
{
    public class SetsWordsCache : IWordsCache
    {
        private readonly TrainingSetInfo _trainingSet;
        private readonly IWordsListProvider _wordsProvider;
        private readonly ITrainingSetsProvider _trainingSetsProvider;

        public SetsWordsCache(TrainingSetInfo trainingSet, ITrainingSetsProvider trainingSetsProvider, IWordsListProvider wordsProvider)
        {
            _trainingSet = trainingSet;
            _wordsProvider = wordsProvider;
            _trainingSetsProvider = trainingSetsProvider;
        }

        public WordInfo Put(WordData word, Language language)
        {
            var cachedWord = PutWordInCache(word, language);

            // The async link is waited on synchronously through Result. When linking fails, Put
            // returns null, yet PutWordInCache has already written the word to the words list.
            if (!_trainingSetsProvider.TryLinkWordToSetAsync(_trainingSet.TrainingId, cachedWord).Result)
            {
                return null;
            }
            return cachedWord;
        }

        public List<WordInfo> All()
        {
            return _trainingSetsProvider.GetAllWords(_trainingSet.TrainingId);
        }
        
        private WordInfo PutWordInCache(WordData word, Language language)
        {
            // For an existing word, the stored instance is updated and returned, keeping its Id
            // and score.
            if (_wordsProvider.IsExist(word.Word, language))
            {
                var existedWord = _wordsProvider.Find(word.Word, language);
                existedWord.Transcription = word.Transcription;
                existedWord.Translation = word.Translation;

                _wordsProvider.TryAdd(existedWord, true);

                return existedWord;
            }

            var newWord = new WordInfo(Language.Undefined)
            {
                Id = Guid.Empty,
                Name = word.Word,
                Language = language,
                Score = default,
                IsListed = false,
                Translation = word.Translation,
                Transcription = word.Transcription
            };

            _wordsProvider.TryAdd(newWord, false);

            return newWord;
        }
    }
}
