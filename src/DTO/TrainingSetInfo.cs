/*
 * Plain data holder that describes a training set by its identifier, display texts, image path,
 * optional modification time, actuality type and language.
 */
using PrettySpeech.Common.Enums;
using System;
namespace PrettySpeech.Common.DTO
{
    public class TrainingSetInfo
    {
        /// <summary>
        /// Leaves every property at its default, for code that fills the properties afterwards.
        /// </summary>
        public TrainingSetInfo() { }

        /// <summary>
        /// Copies each argument into the property of the same name, unchanged.
        /// </summary>
        public TrainingSetInfo(Guid trainingId, string name, string caption, string imagePath, DateTimeOffset? modified, TrainingSetActualityType actualityType, Language language)
        {
            TrainingId = trainingId;
            Name = name;
            Caption = caption;
            ImagePath = imagePath;
            Modified = modified;
            ActualityType = actualityType;
            Language = language;
        }

        public Guid TrainingId { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string ImagePath { get; set; }

        /// <summary>
        /// May be null, and the constructor passes on whatever value it receives.
        /// </summary>
        public DateTimeOffset? Modified { get; set; }

        public TrainingSetActualityType ActualityType { get; set; }

        public Language Language { get; set; }
    }
}
