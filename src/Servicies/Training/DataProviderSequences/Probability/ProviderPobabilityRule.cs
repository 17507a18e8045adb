/*
 * Pairs a training data provider with its percentage chance of starting an enumeration in
 * ProbabilitySequence, where the weights are summed in order and compared with a draw from 1 to
 * 100.
 */
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders;

namespace PrettySpeech.Common.Servicies.Training.DataProviderSequences.Probability
{
    public class ProviderPobabilityRule
    {
        public byte Percentage { get; set; }

        public ITrainingDataProvider DataProvider { get; set; }

        public ProviderPobabilityRule(byte percentage, ITrainingDataProvider dataProvider)
        {
            this.Percentage = percentage;
            this.DataProvider = dataProvider;
        }
    }
}
