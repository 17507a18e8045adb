/*
 * Checks the order in which the round-robin and probability sequences hand out training data
 * providers. Three providers are built once per test instance, and each provider a sequence yields
 * is mapped back to its index in that array, so every expected order is a plain array of indices.
 */
using System;
using System.Linq;
using PrettySpeech.Common.Servicies.Training.DataProviderSequences;
using PrettySpeech.Common.Servicies.Training.DataProviderSequences.Probability;
using PrettySpeech.Common.Servicies.Training.DataProviderSequences.RoundRobin;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders.Speech;
using Xunit;

namespace PrettySpeech.Common.Tests
{
    public class SequenceTests
    {
        /// <summary>
        /// The providers get a null argument and are only compared by reference, so no test ever
        /// asks them for data.
        /// </summary>
        private readonly ITrainingDataProvider[] _providers = Enumerable.Range(0, 3).Select(_ => new SetsTrainingDataProvider(null)).ToArray();

        /// <summary>
        /// Array.IndexOf maps each yielded provider back to its slot; a provider not in _providers
        /// would appear as -1.
        /// </summary>
        private int[] Walk(IDataProviderSequence sequence) => sequence.IterateProviders().Select(provider => Array.IndexOf(_providers, provider)).ToArray();

        [Fact]
        public void RoundRobinFollowsItsRulesAndWalksOnToEveryProvider()
        {
            var sequence = new RoundRobinSequence(new ProviderRotationRule(2, _providers[0]), new ProviderRotationRule(1, _providers[1]),
                new ProviderRotationRule(1, _providers[2]));

            // Each of the five picks starts a new iteration and takes only its first provider. The
            // expected 0, 0, 1, 2, 0 shows that the sequence keeps its place between iterations:
            // the rule with count 2 gives provider 0 twice, then 1 and 2 once each, then provider
            // 0 again.
            var chosen = Enumerable.Range(0, 5).Select(_ => Array.IndexOf(_providers, sequence.IterateProviders().First())).ToArray();

            Assert.Equal(new[] { 0, 0, 1, 2, 0 }, chosen);
            // A full iteration after those picks gives 0, 1, 2, 0, so every provider is reached.
            Assert.Equal(new[] { 0, 1, 2, 0 }, Walk(sequence));
        }

        [Fact]
        public void ProbabilityChoosesTheSureProviderAndWalksOnToEveryProvider()
        {
            var sequence = new ProbabilitySequence(new ProviderPobabilityRule(0, _providers[0]), new ProviderPobabilityRule(100, _providers[1]),
                new ProviderPobabilityRule(0, _providers[2]));

            // With weights 0, 100 and 0, the first pick must be provider 1; the walk still goes on
            // to the zero-weight providers 2 and 0, then ends on 1 again.
            Assert.Equal(new[] { 1, 2, 0, 1 }, Walk(sequence));
        }
    }
}
