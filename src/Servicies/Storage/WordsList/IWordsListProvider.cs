/*
 * Storage contract for the words list. TryAdd returns a nullable Guid and BulkInsert an int, both
 * writes default isUpdate to false, and GetAll and Count take a WordsListFilter.
 */
using System;
using System.Collections.Generic;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Storage.WordsList
{
    public interface IWordsListProvider
    {
        Guid? TryAdd(WordInfo wordInfo, bool isUpdate = false);

        int BulkInsert(IEnumerable<WordInfo> words, bool isUpdate = false);

        List<WordInfo> GetAll(WordsListFilter listFilter);

        WordInfo Find(string name, Language language);

        void Remove(Guid id);

        void UnlistWord(Guid id);

        bool IsExist(string name, Language language);

        int Count(WordsListFilter listFilter);
    }
}
