/*
 * Pairs a training data provider with the most enumerations in a row that RoundRobinSequence may
 * start with it before moving to the next provider.
 */
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders;

namespace PrettySpeech.Common.Servicies.Training.DataProviderSequences.RoundRobin
{
    public class ProviderRotationRule
    {
        public int MaxInRow { get; set; }

        public ITrainingDataProvider DataProvider { get; set; }

        public ProviderRotationRule(int maxInRow, ITrainingDataProvider dataProvider)
        {
            MaxInRow = maxInRow;
            DataProvider = dataProvider;
        }
    }
}
