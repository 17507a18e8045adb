/*
 * TrainingSet stores these as ints: New 0, Modified 1, Trainied 2.
 */
namespace PrettySpeech.Common.Enums
{
    public enum TrainingSetActualityType
    {
        New,
        Modified,
        Trainied
    }
}
