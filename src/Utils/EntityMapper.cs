/*
 * Extension methods that copy stored entities into the DTOs used elsewhere: words, cache manifest
 * items and training sets.
 */
using System;
using System.Linq;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Entities;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Utils
{
    public static class EntityMapper
    {
        public static WordInfo ToDto(this Word word)
        {
            // new Guid throws FormatException if the stored Id string is not a GUID. ToArray gives
            // the DTO its own transcription array. The LanguageId cast does not check the number,
            // so an unknown value still becomes a Language without error.
            return new WordInfo(Language.Undefined)
            {
                Id = new Guid(word.Id),
                Name = word.Name,
                Translation = word.Translation,
                Transcription = word.TranscriptionArray.ToArray(),
                Language = (Language)word.LanguageId,
                IsListed = word.IsListed,
                Score = word.Score,
                LastUpdated = word.LastUpdated
            };
        }

        public static CacheManifestItem ToDto(this CacheItem cache)
        {
            return new CacheManifestItem
            {
                CachedAt = cache.CachedAt,
                ChachedUri = cache.ChachedUri,
                Key = cache.Key
            };
        }

        public static TrainingSetInfo ToDto(this TrainingSet set)
        {
            // Guid.Parse throws FormatException on a malformed Id, and the two enum casts accept
            // any stored number unchecked.
            return new TrainingSetInfo(Guid.Parse(set.Id),
                name: set.Name,
                caption: set.Caption,
                imagePath: set.ImagePath,
                modified: set.LastModifiedAt,
                actualityType: (TrainingSetActualityType)set.ActualityTypeId, language: (Language) set.LanguageId);
        }
    }
}
