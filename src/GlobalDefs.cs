/*
 * Holds app-wide constants: waiting periods for the review prompt, keys for stored settings,
 * subscription product identifiers and links, language code lookups, speech speed presets, trial
 * length and quiz sizes. Nested static classes group related values, and the quiz values are
 * passed to the quiz training data providers' base constructors.
 */
using System;
using System.Collections.Generic;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common
{
    public class GlobalDefs
    {
        /// <summary>
        /// The TimeSpan arguments are days, hours, minutes and seconds, so this is seven days and
        /// the next line is one day.
        /// </summary>
        public static readonly TimeSpan TimeUntilRewiwPrompt = new TimeSpan(7, 0, 0, 0);
        public static readonly TimeSpan ReviewRemindLaterTimeToWait = new TimeSpan(1, 0, 0, 0);

        public const string ErrorImage = "error.png";

        public const string DbName = "db.realm";

        public const string DateKey = "start_date_key";

        public const string DeveloperPayload = "syvelinPayload";

        public const string MonthId = "sub_60x2_90_m";
        public const string HalfYearId = "sub_300x1_450_hy";
        public const string YearId = "sub_600x1_800_y";

        /// <summary>
        /// Gathers the three subscription identifiers above in month, half-year, year order; an
        /// identifier that is defined but not listed here is not part of this array.
        /// </summary>
        public static readonly string[] Products =
        {
            MonthId,
            HalfYearId,
            YearId
        };

        public static class Rating
        {
            public const string NextTimeUtcForAskingRatingKey = "next_time_utc_for_asking_rating";

            public const string LastRatingUtcKey = "last_rating_time_utc";
            public const string LastRatingValueKey = "last_rating_value";
            public const string LastRatingVersionKey = "last_rating_version";
            public const string DisableRatingKey = "disable_rating";
        }

        public const string FenroRixSite = @"https://www.vendor.example/";
        public const string GooglePlayAppLink = @"https://play.google.com/store/apps/details?id=com.syvelin.prettyspeech";

        public static class WordsListData
        {
            public const string LastUpdatedFromSnapshotKey = "words_list_snapshot_last_update";
            public const string EmbeddedWordsListSnapshotFilename = "WordsListSnapshot.data";
        }

        public static class LanguagesDirectory
        {
            /// <summary>
            /// LanguageCodes and Languages are inverse maps over the same three languages, so a
            /// language added to one needs its pair in the other; the indexer of either throws
            /// KeyNotFoundException for an unmapped key.
            /// </summary>
            public static readonly IDictionary<Language, string> LanguageCodes =
                new Dictionary<Language, string>() {{Language.English, "en"}, {Language.Italian, "it"}, {Language.Russian, "ru"}};

            public static readonly IDictionary<string, Language> Languages = new Dictionary<string, Language>
                {{"en", Language.English}, {"it", Language.Italian}, {"ru", Language.Russian}};
        }

        public static class SpeedsDirectory
        {
            /// <summary>
            /// The presets are one SpeedStep apart: 0.35 + 0.40 = 0.75 and 0.75 + 0.40 = 1.15.
            /// </summary>
            public const float SpeedStep = 0.40F;
            public const float Low = 0.35F;
            public const float Medium = 0.75F;
            public const float High = 1.15F;
        }
        
        public const int RecordAudioId = 0;
        
        public const int TrialDays = 5;

        #region Quiz training

        public static class QuizTraining
        {
            /// <summary>
            /// Both quiz providers pass these two values to WordQuizTrainingDataProviderBase.
            /// </summary>
            public const int MinimalWordsCount = 20;
            public const int AnswersCount = 3;
        }

        #endregion

        #region Review

        public const int UsesUsesUntilRewiwPrompt = 0;
        #endregion
    }
}
