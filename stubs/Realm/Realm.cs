// Stands in for the Realm database: an open instance over a store shared by every instance on the
// same path or identifier, handing out the live stored objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Realms
{
    public class Realm : IDisposable
    {
        private static readonly Dictionary<string, RealmStore> OpenStores = new Dictionary<string, RealmStore>();

        private readonly RealmStore _store;
        private readonly string _key;
        private bool _isDisposed;

        internal Realm(RealmStore store, string key)
        {
            _store = store;
            _key = key;
        }

        /// <summary>
        /// The first instance on a key reads its file again; later ones share the open store.
        /// </summary>
        public static Realm GetInstance(RealmConfigurationBase configuration)
        {
            lock (OpenStores)
            {
                if (!OpenStores.TryGetValue(configuration.Key, out var store))
                {
                    store = configuration is RealmConfiguration fileConfiguration
                        ? RealmStore.Open(fileConfiguration)
                        : new RealmStore(null);
                    OpenStores.Add(configuration.Key, store);
                }

                store.OpenInstances++;
                return new Realm(store, configuration.Key);
            }
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (_store)
                return _store.Of(typeof(T).Name).Cast<T>().ToList().AsQueryable();
        }

        public IQueryable<dynamic> All(string className)
        {
            lock (_store)
                return _store.Of(className).ToList().AsQueryable();
        }

        public T Find<T>(string primaryKey) where T : RealmObject
        {
            lock (_store)
                return (T)_store.Find(typeof(T), primaryKey);
        }

        /// <summary>
        /// Without update a taken primary key throws; with update the new values are copied onto the
        /// stored object, which is returned.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            lock (_store)
                return (T)AddObject(obj, update);
        }

        /// <summary>
        /// Also takes the object out of every list and link that points to it.
        /// </summary>
        public void Remove(RealmObject obj)
        {
            lock (_store)
            {
                _store.Of(obj.GetType().Name).Remove(obj);
                obj.Store = null;
                foreach (var other in _store.Objects.Values.SelectMany(list => list).Cast<RealmObject>())
                {
                    foreach (var property in RealmStore.PropertiesOf(other.GetType()))
                    {
                        var value = property.GetValue(other);
                        if (value == obj)
                            property.SetValue(other, null);
                        else if (value is IList links)
                            while (links.Contains(obj))
                                links.Remove(obj);
                    }
                }
            }
        }

        public void RemoveAll()
        {
            lock (_store)
            {
                foreach (var obj in _store.Objects.Values.SelectMany(list => list).Cast<RealmObject>())
                    obj.Store = null;
                _store.Objects.Clear();
            }
        }

        /// <summary>
        /// Changes made inside are kept, and a file-backed store is saved afterwards.
        /// </summary>
        public void Write(Action action)
        {
            lock (_store)
            {
                action();
                _store.Save();
            }
        }

        public Task WriteAsync(Action<Realm> action)
        {
            Write(() => action(this));
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            if (_isDisposed || _key == null)
                return;

            _isDisposed = true;
            lock (OpenStores)
            {
                if (--_store.OpenInstances == 0)
                    OpenStores.Remove(_key);
            }
        }

        private RealmObject AddObject(RealmObject obj, bool update)
        {
            if (obj.Store == _store)
                return obj;

            var type = obj.GetType();
            var primaryKey = RealmStore.PrimaryKeyOf(type);
            var stored = primaryKey == null ? null : _store.Find(type, primaryKey.GetValue(obj));
            if (stored != null && !update)
                throw new ArgumentException($"A {type.Name} with primary key {primaryKey.GetValue(obj)} is already stored");

            var target = stored ?? obj;
            if (stored == null)
            {
                obj.Store = _store;
                _store.Of(type.Name).Add(obj);
            }

            foreach (var property in RealmStore.PropertiesOf(type))
            {
                var value = property.GetValue(obj);
                if (RealmStore.IsList(property))
                {
                    // Managed lists are growable lists, whatever the object was given.
                    var items = ((IEnumerable)value)?.Cast<object>().ToList() ?? new List<object>();
                    var managedList = RealmStore.NewList(property);
                    foreach (var item in items)
                        managedList.Add(item is RealmObject link ? AddObject(link, update) : item);
                    RealmStore.SetValue(target, property, managedList);
                }
                else
                {
                    RealmStore.SetValue(target, property, value is RealmObject link ? AddObject(link, update) : value);
                }
            }

            return target;
        }
    }
}
