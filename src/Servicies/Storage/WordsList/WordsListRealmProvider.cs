/*
 * Keeps the word list in Realm and answers filtered queries about it. WordsListFilter carries the
 * language, listed and translation options, which CreatePredicateForFilter turns into one
 * expression tree. GetAll and Count both hand that tree to Realm's LINQ, so the filtering runs
 * inside the query. TryAdd and BulkInsert generate a new Guid for inserts, reuse the caller's Id
 * for updates, and write the final id back into the WordInfo they were given. Each method opens
 * and disposes its own Realm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Realms;
using PrettySpeech.Common.DTO;
using PrettySpeech.Common.Entities;
using PrettySpeech.Common.Enums;
using PrettySpeech.Common.Utils;

namespace PrettySpeech.Common.Servicies.Storage.WordsList
{
    /// <summary>
    /// Immutable set of query options. A Language of Undefined means any language.
    /// </summary>
    public class WordsListFilter
    {
        public Language Language { get; }
        public bool OnlyValidTranslation { get; }
        public bool OnlyListed { get; }

        public WordsListFilter(Language language, bool onlyValidTranslation, bool onlyListed)
        {
            Language = language;
            OnlyValidTranslation = onlyValidTranslation;
            OnlyListed = onlyListed;
        }
    }

    public class WordsListRealmProvider : IWordsListProvider, IRealmStorageProvider
    {
        private readonly RealmConfigurationsFactory _configFactory;
        private readonly bool _inMemory;

        public WordsListRealmProvider(string filename, bool inMemory = false)
        {
            _inMemory = inMemory;
            _configFactory = new RealmConfigurationsFactory(filename);
        }
        
        public Guid? TryAdd(WordInfo wordInfo, bool isUpdate = false)
        {
            // Null means nothing was written: either an update had no id, or the try below caught
            // an exception.
            if (isUpdate && wordInfo.Id == Guid.Empty)
                return null;

            try
            {
                using var db = GetRealmDatabase();
                // Inserts always get a fresh Guid, ignoring any Id already set on wordInfo.
                var id = isUpdate ? wordInfo.Id : Guid.NewGuid();
                // With isUpdate false, adding a word whose key already exists throws, and the
                // catch turns that into null.
                db.Write(() => { db.Add(new Word(id, wordInfo.Name, wordInfo.Translation, null, wordInfo.Transcription,
                    wordInfo.Language, wordInfo.IsListed, wordInfo.Score, wordInfo.LastUpdated), isUpdate); });
                // The id is assigned only after the write succeeds, so a failed add leaves the
                // caller's Id untouched.
                wordInfo.Id = id;
                return id;
            }
            catch
            {
                return null;
            }
        }

        public int BulkInsert(IEnumerable<WordInfo> words, bool isUpdate = false)
        {
            var count = 0;
            try
            {
                using var db = GetRealmDatabase();
                // All words are added inside this one Write transaction. Each processed WordInfo
                // has its Id overwritten as the loop goes.
                db.Write(() =>
                {
                    foreach (var wordInfo in words)
                    {
                        // This exception escapes through the first catch, which also rethrows any
                        // other InvalidOperationException. Every other exception is swallowed and
                        // the count reached so far is returned.
                        if (isUpdate && wordInfo.Id == Guid.Empty)
                            throw new InvalidOperationException("Empty guid for update");
                        var id = isUpdate ? wordInfo.Id : Guid.NewGuid();
                        var addedObj = db.Add(new Word(id, wordInfo.Name, wordInfo.Translation, null,
                            wordInfo.Transcription, wordInfo.Language, wordInfo.IsListed, wordInfo.Score, wordInfo.LastUpdated), isUpdate);
                        // The id is read back from the managed object and parsed from its stored
                        // "N" string, which Guid.Parse accepts.
                        wordInfo.Id = Guid.Parse(addedObj.Id);
                        count++;
                    }
                });
                return count;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch
            {
                return count;
            }
        }

        public List<WordInfo> GetAll(WordsListFilter listFilter)
        {
            using var db = GetRealmDatabase();
            return db.All<Word>().Where(CreatePredicateForFilter(listFilter)).ToList().Select(word => word.ToDto())
                .ToList();
        }

        public WordInfo Find(string name, Language language)
        {
            using var db = GetRealmDatabase();
            // Single throws when no word, or more than one word, matches the name and language,
            // which is why QuizTrainingDataService.Update calls IsExist before Find.
            return db.All<Word>().Single(info => info.Name == name && info.LanguageId == (int) language).ToDto();
        }

        public void Remove(Guid id)
        {
            using var db = GetRealmDatabase();
            var word = db.Find<Word>(id.ToString("N"));
            db.Write(() => db.Remove(word));
        }

        public void UnlistWord(Guid id)
        {
            using var db = GetRealmDatabase();
            var word = db.Find<Word>(id.ToString("N"));
            // The change persists only because it is made inside Write. After it, Count and GetAll
            // with OnlyListed exclude the word.
            db.Write(() => word.IsListed = false);
        }

        public bool IsExist(string name, Language language)
        {
            using var db = GetRealmDatabase();
            return db.All<Word>().Any(word => word.Name == name && word.LanguageId == (int) language);
        }

        public int Count(WordsListFilter listFilter)
        {
            using var db = GetRealmDatabase();
            return db.All<Word>().Count(CreatePredicateForFilter(listFilter));
        }

        public Realm GetRealmDatabase() => StorageUtils.GetRealmDatabase(_configFactory, _inMemory);

        private Expression<Func<Word, bool>> CreatePredicateForFilter(WordsListFilter filter)
        {
            var paramExpr = Expression.Parameter(typeof(Word), "word");
            var conditions = new List<BinaryExpression>();

            if (filter.Language != Language.Undefined)
            {
                var propertyExpr = Expression.Property(paramExpr, nameof(Word.LanguageId));
                var valueExpr = Expression.Constant((int) filter.Language);
                var languageCondition = Expression.Equal(propertyExpr, valueExpr);
                conditions.Add(languageCondition);
            }

            if (filter.OnlyListed)
            {
                var listingCondition = Expression.Equal(Expression.Property(paramExpr, nameof(Word.IsListed)),
                    Expression.Constant(true));
                conditions.Add(listingCondition);
            }

            if (filter.OnlyValidTranslation)
            {
                // Compares only against string.Empty.
                var translationCondition =
                    Expression.NotEqual(Expression.Property(paramExpr, nameof(Word.Translation)),
                        Expression.Constant(string.Empty));
                conditions.Add(translationCondition);
            }

            // Starts from the constant true and ANDs each enabled condition, so a filter with
            // Undefined language and both flags false matches every word. For example, a set
            // language plus OnlyListed gives true && LanguageId == n && IsListed == true.
            Expression finalExpr = Expression.Constant(true);
            foreach (var expr in conditions)
                finalExpr = Expression.AndAlso(finalExpr, expr);

            return Expression.Lambda<Func<Word, bool>>(finalExpr, paramExpr);
        }
    }
}
