// Stand-in for FullSerializer, which no registry serves: only what TourDeserializer calls, with the
// work handed to Newtonsoft.Json. Public fields are the members, [NonSerialized] ones left out; a
// value whose type differs from the declared one carries "$type" with its full name; enums are
// written by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public sealed class fsData
    {
        internal readonly JToken Token;

        internal fsData(JToken token)
        {
            Token = token;
        }
    }

    public struct fsResult
    {
        private readonly string failure;

        private fsResult(string failure)
        {
            this.failure = failure;
        }

        public static readonly fsResult Success = new fsResult(null);

        public static fsResult Fail(string message)
        {
            return new fsResult(message);
        }

        public bool Succeeded
        {
            get { return failure == null; }
        }

        /// <summary>
        /// Throws when the call failed.
        /// </summary>
        public void AssertSuccessWithoutWarnings()
        {
            // Throws only on failure, because this stub's result carries no warnings;
            // FullSerializer's own also throws when a successful result carries warnings.
            if (!Succeeded)
                throw new Exception(failure);
        }
    }

    public class fsSerializer
    {
        private readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            SerializationBinder = new FullNameBinder(),
            TypeNameHandling = TypeNameHandling.Auto,
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            Converters = { new StringEnumConverter() }
        });

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            data = null;
            try
            {
                using (var writer = new JTokenWriter())
                {
                    serializer.Serialize(writer, instance, storageType);
                    data = new fsData(writer.Token);
                }
                return fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.Message);
            }
        }

        /// <summary>
        /// A value of the wrong shape or an unknown $type fails, and result is left as it was.
        /// </summary>
        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            try
            {
                result = data.Token.ToObject(storageType, serializer);
                return fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.Message);
            }
        }

        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only public instance fields become members here; FullSerializer also serializes
                // public auto-properties and fields marked with a serialize attribute.
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute))).Cast<MemberInfo>().ToList();
            }
        }

        private sealed class FullNameBinder : ISerializationBinder
        {
            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }

            public Type BindToType(string assemblyName, string typeName)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                if (type == null)
                    throw new JsonSerializationException("Unknown $type " + typeName + ".");
                return type;
            }
        }
    }

    public static class fsJsonParser
    {
        /// <summary>
        /// Throws on malformed JSON.
        /// </summary>
        public static fsData Parse(string input)
        {
            return new fsData(JToken.Parse(input));
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }
    }
}
