// Stand-in for UnityEngine.JsonUtility: Unity's serializer rules (fields only, public or [SerializeField],
// [Serializable] nesting, arrays and List<T>, no properties or dictionaries) on Newtonsoft.Json. Reads the
// lenient input the servers send: numbers for strings, numeric strings for numbers, null for a default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
            DateParseHandling = DateParseHandling.None,
            MaxDepth = 128,
            // a value that does not fit its field leaves the field as it was
            Error = (sender, e) =>
            {
                if (!(e.ErrorContext.Error is JsonReaderException) && e.ErrorContext.Member != null)
                {
                    e.ErrorContext.Handled = true;
                }
            }
        };

        // instances made for null fields while writing, with their nesting depth
        [ThreadStatic] static Dictionary<object, int> synthetic;

        /// <summary>
        /// Only this one-argument form exists in this stub; Unity also offers ToJson(object, bool)
        /// for pretty printing and FromJsonOverwrite for filling an existing object.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            Type type = obj.GetType();
            if (IsLeaf(type) || type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                return "{}";
            }
            Dictionary<object, int> outer = synthetic;
            synthetic = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            try
            {
                var serializer = JsonSerializer.Create(settings);
                var writer = new StringWriter(CultureInfo.InvariantCulture);
                using (var json = new JsonTextWriter(writer))
                {
                    serializer.Serialize(json, obj);
                }
                return writer.ToString();
            }
            finally
            {
                synthetic = outer;
            }
        }

        public static T FromJson<T>(string json)
        {
            Type type = typeof(T);
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (IsLeaf(type) || type.IsArray || typeof(IList).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            object result = CreateInstance(type);
            Populate(json, result);
            return (T)result;
        }

        static void Populate(string json, object target)
        {
            string trimmed = json.TrimStart(' ', '\t', '\r', '\n', '\uFEFF');
            if (!trimmed.StartsWith("{"))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(trimmed)))
                {
                    JsonSerializer.Create(settings).Populate(reader, target);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            FillNulls(target, 0);
        }

        // Unity's serializer has no null for nested serializable classes: they come back as empty instances.
        static void FillNulls(object target, int depth)
        {
            if (target == null || depth >= MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null && IsNestedClass(type))
                {
                    value = CreateInstance(type);
                    field.SetValue(target, value);
                }
                if (value != null && IsNestedClass(type))
                {
                    FillNulls(value, depth + 1);
                }
                else if (value is IList list && IsNestedClass(ElementType(type)))
                {
                    foreach (object item in list)
                    {
                        FillNulls(item, depth + 1);
                    }
                }
            }
        }

        static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsLeaf(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        static bool IsNestedClass(Type type)
        {
            return type != null && type.IsClass && !type.IsArray && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && ElementType(type) == null && IsSerializable(type);
        }

        // A type Unity would serialize as a field (element types of arrays/lists the same, minus nesting).
        static bool IsSerializable(Type type)
        {
            if (IsLeaf(type) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsAbstract || type.IsInterface || type.IsPointer || typeof(Delegate).IsAssignableFrom(type)
                || typeof(IDictionary).IsAssignableFrom(type) || Nullable.GetUnderlyingType(type) != null)
            {
                return false;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && (type.IsArray ? type.GetArrayRank() == 1 : true) && IsSerializable(element);
            }
            if (type.IsValueType && type.Assembly == typeof(JsonUtility).Assembly)
            {
                return true;
            }
            // [Serializable] project types; not the runtime's own (object, DateTime, ...)
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && !typeof(IEnumerable).IsAssignableFrom(type);
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Assembly == typeof(JsonUtility).Assembly && typeof(Object).IsAssignableFrom(t))
                {
                    break;
                }
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        || !IsSerializable(field.FieldType))
                    {
                        continue;
                    }
                    yield return field;
                }
            }
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsLeaf(objectType) || ElementType(objectType) != null || Nullable.GetUnderlyingType(objectType) != null)
                {
                    return base.CreateContract(objectType);
                }
                return CreateObjectContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => CreateInstance(objectType);
                contract.DefaultCreatorNonPublic = false;
                contract.OverrideCreator = null;
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                foreach (FieldInfo field in SerializedFields(type))
                {
                    if (properties.Exists(p => p.PropertyName == field.Name))
                    {
                        continue;
                    }
                    JsonProperty property = base.CreateProperty(field, MemberSerialization.Fields);
                    property.PropertyName = field.Name;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.ValueProvider = new FieldValueProvider(field);
                    if (field.FieldType.IsPrimitive || field.FieldType == typeof(string))
                    {
                        property.Converter = LenientConverter.Instance;
                    }
                    Type element = ElementType(field.FieldType);
                    if (element != null)
                    {
                        property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    }
                    // referenced engine objects are written as Unity writes them and never read back
                    if (typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        property.Converter = ObjectReferenceConverter.Instance;
                    }
                    else if (element != null && typeof(Object).IsAssignableFrom(element))
                    {
                        property.ItemConverter = ObjectReferenceConverter.Instance;
                    }
                    properties.Add(property);
                }
                return properties;
            }
        }

        // Writes what Unity writes for nulls: "" for strings, [] for arrays and lists, an empty instance for
        // nested serializable classes (up to Unity's depth limit).
        sealed class FieldValueProvider : IValueProvider
        {
            readonly FieldInfo field;

            public FieldValueProvider(FieldInfo field)
            {
                this.field = field;
            }

            public void SetValue(object target, object value)
            {
                field.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                object value = field.GetValue(target);
                if (value != null || synthetic == null)
                {
                    return value;
                }
                Type type = field.FieldType;
                if (type == typeof(string))
                {
                    return "";
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return ObjectReferenceConverter.NullReference;
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                if (ElementType(type) != null)
                {
                    return Activator.CreateInstance(type);
                }
                if (IsNestedClass(type))
                {
                    int depth;
                    synthetic.TryGetValue(target, out depth);
                    if (depth >= MaxDepth)
                    {
                        return null;
                    }
                    value = CreateInstance(type);
                    synthetic[value] = depth + 1;
                }
                return value;
            }
        }

        sealed class ObjectReferenceConverter : JsonConverter
        {
            public static readonly ObjectReferenceConverter Instance = new ObjectReferenceConverter();
            public static readonly object NullReference = new object();

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                // Always writes 0, while Unity writes the instance ID of the referenced object, so
                // a reference written by this stub does not identify which object it was.
                writer.WriteValue(0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }

        // Reads numbers, numeric strings, booleans and null into primitive and string fields.
        sealed class LenientConverter : JsonConverter
        {
            public static readonly LenientConverter Instance = new LenientConverter();

            public override bool CanWrite { get { return false; } }

            public override bool CanConvert(Type objectType)
            {
                return objectType.IsPrimitive || objectType == typeof(string);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                object value = reader.Value;
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                    case JsonToken.StartArray:
                        reader.Skip();
                        return existingValue;
                    case JsonToken.Null:
                    case JsonToken.Undefined:
                        return objectType == typeof(string) ? null : Activator.CreateInstance(objectType);
                }
                if (objectType == typeof(string))
                {
                    if (value is double d)
                    {
                        return d.ToString("R", CultureInfo.InvariantCulture);
                    }
                    if (value is bool b)
                    {
                        return b ? "true" : "false";
                    }
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                if (value is string s)
                {
                    s = s.Trim();
                    if (objectType == typeof(bool))
                    {
                        bool flag;
                        double number;
                        if (bool.TryParse(s, out flag))
                        {
                            return flag;
                        }
                        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number != 0;
                    }
                    if (objectType == typeof(char))
                    {
                        return s.Length > 0 ? s[0] : '\0';
                    }
                    double parsed;
                    if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    {
                        return existingValue ?? Activator.CreateInstance(objectType);
                    }
                    value = parsed;
                }
                try
                {
                    if (value is double real && objectType != typeof(float) && objectType != typeof(double))
                    {
                        value = Math.Truncate(real);
                    }
                    return Convert.ChangeType(value, objectType, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is OverflowException || e is InvalidCastException)
                {
                    return existingValue ?? Activator.CreateInstance(objectType);
                }
            }
        }
    }
}
