/*
 * Turns API WordData into WordInfo for a given language, and returns its words through All.
 */
using System.Collections.Generic;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Training.WordsCache
{
    public interface IWordsCache
    {
        WordInfo Put(WordData word, Language language);

        List<WordInfo> All();
    }
}
