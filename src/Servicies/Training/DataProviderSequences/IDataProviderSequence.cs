using System.Collections.Generic;
using PrettySpeech.Common.Servicies.Training.TrainingDataProviders;

namespace PrettySpeech.Common.Servicies.Training.DataProviderSequences
{
    public interface IDataProviderSequence
    {
        IReadOnlyList<ITrainingDataProvider> Providers { get; }

        /// <summary>
        /// The chosen provider first, then the others to fall back on.
        /// </summary>
        IEnumerable<ITrainingDataProvider> IterateProviders();
    }
}
