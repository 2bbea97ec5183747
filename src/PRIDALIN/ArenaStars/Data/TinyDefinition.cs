using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Names the def file a data-file class is read from: the file's path under server/defs
    /// without ".json", the key ArenaStars.LoadJSONDefs finds it under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TinyDefFileAttribute : Attribute
    {
        public readonly string fileKey;

        public TinyDefFileAttribute(string fileKey)
        {
            this.fileKey = fileKey;
        }
    }

    /// <summary>
    /// Base of every definition read from the def files. A def is found again by its type and id;
    /// ids are unique within one def type only.
    /// </summary>
    [Serializable]
    public class TinyDefinition
    {
        public int id;

        // Defs by exact type, then by id; the lists keep file order for GetDefs.
        private static readonly Dictionary<Type, Dictionary<int, TinyDefinition>> _defsByType = new Dictionary<Type, Dictionary<int, TinyDefinition>>();
        private static readonly Dictionary<Type, IList> _defListsByType = new Dictionary<Type, IList>();
        // Which def types each file registered, so loading a file again replaces its defs.
        private static readonly Dictionary<Type, List<Type>> _defTypesByFile = new Dictionary<Type, List<Type>>();

        /// <summary>
        /// Reads the data file T from the map of def file contents by file key, and registers
        /// every def it holds (at any depth) for LookupDefinition and GetDefs. A missing file
        /// logs an error and gives null.
        /// </summary>
        public static T LoadJSONFile<T>(Dictionary<string, string> jsonFileContentByName) where T : class
        {
            string fileKey = FileKeyOf(typeof(T));
            string json;
            if (jsonFileContentByName == null || !jsonFileContentByName.TryGetValue(fileKey, out json))
            {
                Debug.LogError("[TinyDefinition] ==> No def file " + fileKey + " for " + typeof(T).Name);
                return null;
            }

            T file = JsonUtility.FromJson<T>(json);
            if (file == null)
            {
                Debug.LogError("[TinyDefinition] ==> Def file " + fileKey + " could not be read as " + typeof(T).Name);
                return null;
            }

            List<Type> previousTypes;
            if (_defTypesByFile.TryGetValue(typeof(T), out previousTypes))
            {
                for (int i = 0; i < previousTypes.Count; i++)
                {
                    _defsByType.Remove(previousTypes[i]);
                    _defListsByType.Remove(previousTypes[i]);
                }
            }

            List<Type> registeredTypes = new List<Type>();
            RegisterDefsIn(file, registeredTypes, 0);
            _defTypesByFile[typeof(T)] = registeredTypes;
            return file;
        }

        /// <summary>
        /// The def of type T with this id, or null when there is none.
        /// </summary>
        public static T LookupDefinition<T>(int id) where T : TinyDefinition
        {
            Dictionary<int, TinyDefinition> defs;
            TinyDefinition def;
            if (_defsByType.TryGetValue(typeof(T), out defs) && defs.TryGetValue(id, out def))
            {
                return (T)def;
            }
            return null;
        }

        /// <summary>
        /// Every def of type T in file order, or null when none were loaded.
        /// </summary>
        public static List<T> GetDefs<T>() where T : TinyDefinition
        {
            IList list;
            if (_defListsByType.TryGetValue(typeof(T), out list))
            {
                return (List<T>)list;
            }
            return null;
        }

        private static string FileKeyOf(Type fileType)
        {
            var attr = (TinyDefFileAttribute)Attribute.GetCustomAttribute(fileType, typeof(TinyDefFileAttribute));
            return attr != null ? attr.fileKey : fileType.Name;
        }

        private static void Register(TinyDefinition def, List<Type> registeredTypes)
        {
            Type type = def.GetType();
            Dictionary<int, TinyDefinition> defs;
            IList list;
            if (!_defsByType.TryGetValue(type, out defs))
            {
                defs = new Dictionary<int, TinyDefinition>();
                _defsByType[type] = defs;
                list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
                _defListsByType[type] = list;
                registeredTypes.Add(type);
            }
            list = _defListsByType[type];

            TinyDefinition existing;
            if (defs.TryGetValue(def.id, out existing))
            {
                // A repeated id replaces the earlier def in place.
                list[list.IndexOf(existing)] = def;
            }
            else
            {
                list.Add(def);
            }
            defs[def.id] = def;
        }

        // Walks the public fields of a loaded file: defs are registered, and arrays, lists and
        // nested data classes are searched for more.
        private static void RegisterDefsIn(object obj, List<Type> registeredTypes, int depth)
        {
            if (obj == null || depth > 8)
            {
                return;
            }

            if (obj is TinyDefinition)
            {
                Register((TinyDefinition)obj, registeredTypes);
            }

            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < fields.Length; i++)
            {
                Type fieldType = fields[i].FieldType;
                if (fieldType.IsPrimitive || fieldType.IsEnum || fieldType == typeof(string) || fieldType.IsValueType)
                {
                    continue;
                }

                object value = fields[i].GetValue(obj);
                if (value is IList)
                {
                    foreach (object element in (IList)value)
                    {
                        if (element != null && !element.GetType().IsValueType && !(element is string))
                        {
                            RegisterDefsIn(element, registeredTypes, depth + 1);
                        }
                    }
                }
                else if (value != null && fieldType.Namespace == typeof(TinyDefinition).Namespace)
                {
                    RegisterDefsIn(value, registeredTypes, depth + 1);
                }
            }
        }
    }
}
