/*
 * Plain data holder for one training set: id, name, translation, picture address and an optional
 * modification time.
 */
using System;

namespace PrettySpeech.Common.DTO.Api
{
    public class TrainingSetData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Translation { get; set; }

        public string PictureUrl { get; set; }

        public DateTimeOffset? Modified { get; set; }
    }
}
