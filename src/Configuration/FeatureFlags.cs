/*
 * Compile-time switches; being const, their values are copied into each caller that reads them.
 */
namespace PrettySpeech.Common.Configuration
{
    public static class FeatureFlags
    {
        public const bool EnableLoadingWordDuringTraining = false;

        /// <summary>
        /// 0 means no limit.
        /// </summary>
        public const int TrainingSetWordsLimitInSession = 0;
    }
}
