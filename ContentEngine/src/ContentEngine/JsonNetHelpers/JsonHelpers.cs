/*
 * Orders Json.NET tokens for comparison and supplies the shared serializer setup. Each comparer
 * handles one token kind and returns the first non-zero result among its checks. Child tokens go
 * back through JTokenComparer.Instance, so nested objects, arrays and properties recurse. The Json
 * class lazily builds one settings object and then one serializer copied from it; its binder
 * writes and resolves "$type" names through TypeUtility. JsonCreationConverter lets a subclass
 * pick the concrete instance from the loaded JSON before Json.NET fills in its properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using ContentEngine.Core.Helpers;
using System.Reflection;

namespace ContentEngine.JsonNetHelpers
{
    /// <summary>
    /// Utility class that compares <see cref="JProperty"/> instances by name and value.
    /// </summary>
    internal class JPropertyComparer : JTokenComparerBase<JProperty>
    {

        public JPropertyComparer()
        {
          
        }

        /// <summary>
        /// The name decides first, using string.CompareTo, which compares by the current culture.
        /// Values are compared only when the names are equal, so {"a":5} sorts before {"b":1}
        /// whatever the values.
        /// </summary>
        protected override int CompareDerived(JProperty x, JProperty y)
        {
            int result;
            if ((result = x.Name.CompareTo(y.Name)) != 0)
                return result;
            else
                return JTokenComparer.Instance.Compare(x.Value, y.Value);
        }

    }

    internal class JObjectComparer : JTokenComparerBase<JObject>
    {

        public JObjectComparer()
        { 
        }

        /// <summary>
        /// Both property lists are sorted by name before they are paired, so the order of
        /// properties in the source JSON does not matter. The first pair that differs decides the
        /// result. The property count breaks the tie only when every compared pair agrees.
        /// </summary>
        protected override int CompareDerived(JObject x, JObject y)
        {
            int result;

            //Compare Properties
            var comparedProps = x.Properties().OrderBy(p => p.Name).ZipB4(
                    y.Properties().OrderBy(p => p.Name),
                    (xp, yp) => JTokenComparer.Instance.Compare(xp,yp));

            foreach (int c in comparedProps)
            {
                if (c != 0)
                    return c;
            }

            //Compare Number of Contained Properties
            if ((result = x.Count.CompareTo(y.Count)) != 0)
                return result;

            //They're equal
            return 0;
        }


    }

    internal class JArrayComparer : JContainerOrderedComparerBase<JArray>
    {

        public JArrayComparer()
        { 
        }

        /// <summary>
        /// All element comparison is left to the base class's CompareItemsInOrder, since a JArray
        /// carries nothing else to compare.
        /// </summary>
        protected override int CompareDerived(JArray x, JArray y)
        {
            int result;

            //Compare all elements in each array
            if ((result = this.CompareItemsInOrder(x, y)) != 0)
                return result;

            return 0;
        }

    }

    internal class JConstructorComparer : JContainerOrderedComparerBase<JConstructor>
    {

        public JConstructorComparer()
        { 
        }

        /// <summary>
        /// The constructor name decides first. Children are compared through CompareItemsInOrder
        /// only when the names are equal.
        /// </summary>
        protected override int CompareDerived(JConstructor x, JConstructor y)
        {
            int result;

            //compare names
            if ((result = x.Name.CompareTo(y.Name)) != 0)
                return result;

            //compare number of children and child values once ordered
            if ((result = this.CompareItemsInOrder(x, y)) != 0)
                return result;

            return 0;
        }

    }

    internal class JValueComparer : JTokenComparerBase<JValue>
    {

        public JValueComparer()
        {
           
        }

        /// <summary>
        /// Delegates to the default comparer for JToken, so the order of two values is whatever
        /// JValue's own comparison gives.
        /// </summary>
        protected override int CompareDerived(JValue x, JValue y)
        {
            return Comparer<JToken>.Default.Compare(x, y);
        }


    }
}

namespace ContentEngine.JsonNetHelpers
{
    /// <summary>
    /// Static helper methods to help work with Json.NET serialization.
    /// </summary>
    public static class Json
    {
        private static JsonSerializer _serializer;
        private static JsonSerializerSettings _settings;
        /// <summary>
        /// Built once, on first read, by copying selected options and every converter from
        /// settings. Anything added to or changed on settings after that first read never reaches
        /// this serializer, so configure settings first.
        /// </summary>
        public static JsonSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                {
                    var serializer = new JsonSerializer();
                    serializer.NullValueHandling = settings.NullValueHandling;
                    serializer.ObjectCreationHandling = settings.ObjectCreationHandling;
                    serializer.TypeNameHandling = settings.TypeNameHandling;
                    serializer.DefaultValueHandling = settings.DefaultValueHandling;
                    serializer.ReferenceLoopHandling = settings.ReferenceLoopHandling;
                    serializer.Binder = settings.Binder;
                    for (int i = 0;i<settings.Converters.Count;i++){
                        serializer.Converters.Add(settings.Converters[i]);
                    }
                    _serializer = serializer;
                }
                return _serializer;
            }
        }

         /// <summary>
         /// Lazily created defaults. Nulls are written. Deserialization replaces existing objects
         /// and collections instead of merging into them. "$type" is written only when the runtime
         /// type differs from the declared type. Members holding default values are omitted, and
         /// reference loops are skipped rather than thrown.
         /// </summary>
         [JsonIgnore]
        public static JsonSerializerSettings settings
        {
            get
            {
                if (_settings == null)
                {

                    _settings = new JsonSerializerSettings();
                    _settings.NullValueHandling = NullValueHandling.Include;
                    _settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    _settings.TypeNameHandling = TypeNameHandling.Auto;
                    _settings.DefaultValueHandling = DefaultValueHandling.Ignore;
                    _settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                    _settings.Binder = new SerializationBinder();
                }
                return _settings;
            }
        }


        /// <summary>
        /// Returns an integer that indicates whether the value of this instance is less than, equal to, or greater than the value of a specified object.
        /// </summary>
        public static int Compare(this JToken x, JToken y)
        {
            return JTokenComparer.Instance.Compare(x, y);
        }

        private class SerializationBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves a "$type" read during deserialization by passing both the type name and the
            /// assembly name that BindToName wrote to TypeUtility.GetUniquePocoTypeByName.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
               return TypeUtility.GetUniquePocoTypeByName(typeName,assemblyName);
             }

            // Writes "$type" as "Namespace.Type, Assembly", the form BindToType reads back.
            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = serializedType.Assembly.GetName().Name;
                typeName = serializedType.FullName;
            }
        }

    }

    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// A JSON null yields null without calling Create. Otherwise the whole object is loaded
        /// into a JObject first, so Create can inspect any property to choose the type. Populate
        /// then replays that same JObject into the new instance.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load JObject from stream
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject
            T target = Create(objectType, jObject);

            // Populate the object properties
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }


        /// <summary>
        /// With CanWrite false, Json.NET serializes these types by its normal rules and does not
        /// call WriteJson, which throws if called directly.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }


}
