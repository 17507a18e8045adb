/*
 * Picks a starting training data provider at random, weighted by percentages, then yields the
 * other providers in rotation after it. The rule percentages are turned into running totals once,
 * in the constructor. Each enumeration draws a new starting provider from those totals.
 */
using System.Collections.Generic;
using System.Linq;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders;
using System;

namespace PrettySpeech.Common.Servicies.Training.DataProviderSequences.Probability
{
    public class ProbabilitySequence : IDataProviderSequence
    {
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// Running percentage totals paired with their rules, in the order given.
        /// </summary>
        private readonly List<(byte percentile, ProviderPobabilityRule rule)> _providersWithPercentiles;

        public IReadOnlyList<ITrainingDataProvider> Providers { get; }

        public ProbabilitySequence(params ProviderPobabilityRule[] providersWithPercentages)
        {
            Providers = providersWithPercentages.Select(rule => rule.DataProvider).ToList();
            _providersWithPercentiles = TranslateToPercentiles(providersWithPercentages);
        }

        public IEnumerable<ITrainingDataProvider> IterateProviders()
        {
            int providerId = GetNextProviderIdUsingProbability();
            var rotationsCount = 0;
            yield return Providers[providerId];

            // After the chosen provider, yields Count more, each one provider further; e.g. with 2
            // providers and pick 1, it yields 1,0,1.
            while (rotationsCount != _providersWithPercentiles.Count)
            {
                rotationsCount++;
                yield return Providers[(providerId + rotationsCount) % _providersWithPercentiles.Count];
            }
        }

        protected List<(byte percentile, ProviderPobabilityRule rule)> TranslateToPercentiles(ProviderPobabilityRule[] providersWithPercentages)
        {
            // For example, percentages 30, 50 and 20 give totals of 30, 80 and 100.
            byte percentile = 0;
            return providersWithPercentages.Select(rule =>
            {
                percentile += rule.Percentage;
                return (percentile, rule);
            }).ToList();
        }

        protected int GetNextProviderIdUsingProbability()
        {
            // Draws a number from 1 to 100 and returns the first index whose running total reaches
            // it; with totals 30, 80 and 100, a draw of 45 gives index 1. If every total is below
            // the draw, index 0 is used.
            int randProb = Rnd.Next(1, 101);
            for (int i = 0; i < _providersWithPercentiles.Count; i++)
            {
                if (randProb <= _providersWithPercentiles[i].percentile)
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
