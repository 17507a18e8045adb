/*
 * Words list with one update time; Words starts empty and can't be replaced, only filled.
 */
using System;
using System.Collections.Generic;

namespace PrettySpeech.Common.DTO
{
    public class WordsListInfo
    {
        public DateTimeOffset LastUpdateUtc { get; set; }

        public List<WordInfoLight> Words { get; } = new List<WordInfoLight>();
    }
}
