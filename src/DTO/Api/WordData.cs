/*
 * Word as ApiExchanger deserializes it from the words API's JSON.
 */
namespace PrettySpeech.Common.DTO.Api
{
    public class WordData
    {
        public string Word { get; set; }

        public string Translation { get; set; }

        public string[] Transcription { get; set; }
    }
}
