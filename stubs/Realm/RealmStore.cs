// Stands in for the Realm database: the objects of one path or identifier, kept in a JSON file for a
// RealmConfiguration, with links saved by primary key and the schema version recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    internal class RealmStore
    {
        private static readonly Dictionary<string, Type> ClassTypes = new Dictionary<string, Type>();

        private readonly RealmConfiguration _configuration;

        internal readonly Dictionary<string, List<object>> Objects = new Dictionary<string, List<object>>();

        internal int OpenInstances;

        internal RealmStore(RealmConfiguration configuration)
        {
            _configuration = configuration;
        }

        internal List<object> Of(string className)
        {
            if (!Objects.TryGetValue(className, out var objects))
            {
                objects = new List<object>();
                Objects.Add(className, objects);
            }

            return objects;
        }

        internal RealmObject Find(Type type, object primaryKey)
        {
            var keyProperty = PrimaryKeyOf(type);
            return Of(type.Name).Cast<RealmObject>().FirstOrDefault(obj => Equals(keyProperty.GetValue(obj), primaryKey));
        }

        /// <summary>
        /// Reads the file at the configuration's path, running its migration when the file's schema
        /// version is lower.
        /// </summary>
        internal static RealmStore Open(RealmConfiguration configuration)
        {
            var store = new RealmStore(configuration);
            // A missing file gives an empty store, and nothing is written until the first Write,
            // whereas Realm creates the file as soon as it opens it.
            if (!File.Exists(configuration.DatabasePath))
                return store;

            JObject file;
            using (var reader = new JsonTextReader(File.OpenText(configuration.DatabasePath)) { DateParseHandling = DateParseHandling.None })
                file = JObject.Load(reader);

            var schemaVersion = (ulong)file["SchemaVersion"];
            var records = (JObject)file["Objects"];
            store.Load(records);

            // A file whose schema version is higher than the configured one is loaded as it is
            // here, while Realm refuses to open it.
            if (schemaVersion < configuration.SchemaVersion)
            {
                var oldStore = new RealmStore(null);
                foreach (var pair in records)
                    oldStore.Of(pair.Key).AddRange(pair.Value.Children<JObject>());

                configuration.MigrationCallback?.Invoke(new Migration(new Realm(oldStore, null), new Realm(store, null)), schemaVersion);
                store.Save();
            }

            return store;
        }

        internal void Save()
        {
            if (_configuration == null)
                return;

            var objects = new JObject();
            foreach (var pair in Objects)
                objects[pair.Key] = new JArray(pair.Value.Cast<RealmObject>().Select(ToRecord));

            var file = new JObject { ["SchemaVersion"] = _configuration.SchemaVersion, ["Objects"] = objects };
            // Every save rewrites the whole store as JSON text with links as primary keys, whereas
            // Realm keeps its data in its own binary file format.
            File.WriteAllText(_configuration.DatabasePath, file.ToString());
        }

        internal static IEnumerable<PropertyInfo> PropertiesOf(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(property => property.GetIndexParameters().Length == 0);

        internal static PropertyInfo PrimaryKeyOf(Type type) =>
            PropertiesOf(type).FirstOrDefault(property => property.IsDefined(typeof(PrimaryKeyAttribute)));

        internal static bool IsList(PropertyInfo property) =>
            property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(IList<>);

        internal static IList NewList(PropertyInfo property) =>
            (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(property.PropertyType.GetGenericArguments()));

        /// <summary>
        /// Getter-only properties, such as lists, are set through their backing field.
        /// </summary>
        internal static void SetValue(object target, PropertyInfo property, object value)
        {
            if (property.CanWrite)
                property.SetValue(target, value);
            else
                property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)
                    ?.SetValue(target, value);
        }

        /// <summary>
        /// Maps records onto today's classes by property name: all objects first, then their links.
        /// </summary>
        private void Load(JObject records)
        {
            var loaded = new List<(RealmObject obj, JObject record)>();
            foreach (var pair in records)
            {
                var type = ClassType(pair.Key);
                if (type == null)
                    continue;

                foreach (var record in pair.Value.Children<JObject>())
                {
                    var obj = (RealmObject)Activator.CreateInstance(type);
                    foreach (var property in PropertiesOf(type).Where(property => !IsLink(property.PropertyType) && !IsList(property)))
                    {
                        if (record[property.Name] is JToken token)
                            SetValue(obj, property, token.ToObject(property.PropertyType));
                    }

                    obj.Store = this;
                    Of(type.Name).Add(obj);
                    loaded.Add((obj, record));
                }
            }

            foreach (var (obj, record) in loaded)
            {
                foreach (var property in PropertiesOf(obj.GetType()))
                {
                    var token = record[property.Name];
                    if (IsList(property))
                    {
                        var list = NewList(property);
                        var itemType = property.PropertyType.GetGenericArguments()[0];
                        foreach (var item in token?.Children() ?? Enumerable.Empty<JToken>())
                            list.Add(IsLink(itemType) ? Find(itemType, (string)item) : item.ToObject(itemType));
                        SetValue(obj, property, list);
                    }
                    else if (IsLink(property.PropertyType) && token != null && token.Type != JTokenType.Null)
                    {
                        SetValue(obj, property, Find(property.PropertyType, (string)token));
                    }
                }
            }
        }

        private static JObject ToRecord(RealmObject obj)
        {
            var record = new JObject();
            foreach (var property in PropertiesOf(obj.GetType()))
            {
                var value = property.GetValue(obj);
                record[property.Name] = value is IList list
                    ? new JArray(list.Cast<object>().Select(ToToken))
                    : ToToken(value);
            }

            return record;
        }

        private static JToken ToToken(object value) =>
            value is RealmObject link ? new JValue(PrimaryKeyOf(link.GetType()).GetValue(link)) : new JValue(value);

        private static bool IsLink(Type type) => typeof(RealmObject).IsAssignableFrom(type);

        private static Type ClassType(string className)
        {
            lock (ClassTypes)
            {
                if (!ClassTypes.TryGetValue(className, out var type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                        .FirstOrDefault(candidate => candidate.Name == className && candidate.IsSubclassOf(typeof(RealmObject)));
                    if (type != null)
                        ClassTypes.Add(className, type);
                }

                return type;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
