/*
 * Storage contract for training sets. Reads are synchronous, while every add, update, link and
 * removal is asynchronous and reports its outcome as a bool; TryAddOrUpdateAsync takes isUpdate to
 * choose between adding and updating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Storage.WordsList
{
    public interface ITrainingSetsProvider
    {
        List<TrainingSetInfo> GetAll(Language language);

        List<WordInfo> GetAllWords(Guid setId);

        TrainingSetInfo? Find(Guid id);

        Task<bool> TryAddOrUpdateAsync(TrainingSetInfo set, bool isUpdate);

        Task<bool> TryLinkWordToSetAsync(Guid setId, WordInfo existingWordInfo);

        Task<bool> TryRemoveAsync(Guid id);

        Task<bool> TryClearAllWordsAsync(Guid id);
    }
}
