/*
 * Reduced word with no id or score; WordsListInfo holds a list of these.
 */
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.DTO
{
    public class WordInfoLight
    {
        public string Name { get; set; }

        public string Translation { get; set; }

        public Language Language { get; set; }

        public string[] Transcription { get; set; }
    }
}
