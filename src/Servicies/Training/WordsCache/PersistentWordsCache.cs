/*
 * Implements the words cache on top of the stored words list. Put upserts a word from API data and
 * returns the stored instance, and All lists the stored words that match a filter.
 */
using System;
using System.Collections.Generic;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Servicies.Storage.WordsList;

namespace PrettySpeech.Common.Servicies.Training.WordsCache
{
    public class PersistentWordsCache: IWordsCache
    {
        private readonly IWordsListProvider _wordsProvider;
        /// <summary>
        /// The factory is called on every All, so each listing uses a newly built filter rather
        /// than one fixed at construction.
        /// </summary>
        private readonly Func<WordsListFilter> _filterFactory;

        public PersistentWordsCache(IWordsListProvider wordsProvider, Func<WordsListFilter> filterFactory)
        {
            _wordsProvider = wordsProvider;
            _filterFactory = filterFactory;
        }

        public WordInfo Put(WordData word, Language language)
        {
            // An existing word keeps its stored instance and only gets a new transcription and
            // translation. Otherwise a new WordInfo with an empty Id is created, and its
            // initializer sets the given language.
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

        public List<WordInfo> All()
        {
            return _wordsProvider.GetAll(_filterFactory());
        }
    }
}
