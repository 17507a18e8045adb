/*
 * Source of training items typed as object, so callers cast the result.
 */
using System.Threading.Tasks;

namespace PrettySpeech.Common.Servicies.Training.TrainingDataProviders
{
    public interface ITrainingDataProvider
    {
        Task<object> GetNextDataAsync();

        Task<bool> IsDataAvailableAsync();
    }
}
