/*
 * Chooses the starting provider for each enumeration by round robin, letting each provider start
 * up to its MaxInRow enumerations in a row, then yields the remaining providers in rotation. The
 * current provider and its streak are kept between enumerations in one field. Both the picking
 * step and the rotation update that field.
 */
using System.Collections.Generic;
using System.Linq;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders;

namespace PrettySpeech.Common.Servicies.Training.DataProviderSequences.RoundRobin
{
    public class RoundRobinSequence : IDataProviderSequence
    {
        private readonly ProviderRotationRule[] _rotationRules;
        /// <summary>
        /// Index of the current provider and how many enumerations in a row it has started.
        /// </summary>
        private (int Id, int CountInARow) _providerCountInARow;

        public IReadOnlyList<ITrainingDataProvider> Providers { get; }

        public RoundRobinSequence(params ProviderRotationRule[] rotationRules)
        {
            _rotationRules = rotationRules;
            Providers = rotationRules.Select(rule => rule.DataProvider).ToList();
            _providerCountInARow = (Id: 0, CountInARow: 0);
        }

        public IEnumerable<ITrainingDataProvider> IterateProviders()
        {
            // Runs on the first MoveNext, not when IterateProviders is called, because the method
            // is an iterator.
            var providerId = this.GetNextProviderIdUsingRoundRobinRule();
            var rotationsCount = 0;
            yield return Providers[providerId];

            // Yields Providers.Count more items after the first, each one provider further; e.g.
            // with 3 providers and pick 0, it yields 0,1,2,0.
            while (rotationsCount != Providers.Count)
            {
                ++rotationsCount;
                // Resets the streak so the next enumeration starts counting from the provider
                // reached.
                _providerCountInARow = (Id: (providerId + rotationsCount) % Providers.Count, CountInARow: 0);
                yield return Providers[(providerId + rotationsCount) % Providers.Count];
            }
        }

        private int GetNextProviderIdUsingRoundRobinRule()
        {
            var currentRule = this._rotationRules[_providerCountInARow.Id];

            // For example, with MaxInRow 2 for provider 0 and the state starting at (0, 0), the
            // picks give 0, 0, then 1, provided each enumeration stops after its first item.
            if (_providerCountInARow.CountInARow < currentRule.MaxInRow)
            {
                _providerCountInARow = (Id: _providerCountInARow.Id, CountInARow: _providerCountInARow.CountInARow + 1);
            }
            else
            {
                var nextId = (_providerCountInARow.Id + 1) % Providers.Count;
                _providerCountInARow = (Id: nextId, CountInARow: 1);
            }

            return _providerCountInARow.Id;
        }
    }
}
