// Stand-in for JsonFx.Json: JsonReader, JsonWriter, their settings and JsonConverter as the game
// calls them, handing on to Newtonsoft.Json. As JsonFx does, it reads and writes public fields and
// read/write properties, writes enums by name and dates in ISO 8601 (UTC), and ignores unknown keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	/// <summary>Reads and writes a type through a dictionary of its JSON members.</summary>
	public abstract class JsonConverter
	{
		public abstract bool CanConvert(Type t);
		public abstract object ReadJson(Type type, Dictionary<string, object> values);
		public abstract Dictionary<string, object> WriteJson(Type type, object value);

		protected float CastFloat(object value) { return Convert.ToSingle(value); }
	}

	public class JsonReaderSettings
	{
		internal readonly List<JsonConverter> converters = new List<JsonConverter>();
		public void AddTypeConverter(JsonConverter converter) { converters.Add(converter); }
	}

	public class JsonWriterSettings
	{
		internal readonly List<JsonConverter> converters = new List<JsonConverter>();
		public void AddTypeConverter(JsonConverter converter) { converters.Add(converter); }
	}

	public class JsonReader
	{
		readonly string input;
		readonly JsonReaderSettings settings;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			this.input = input;
			this.settings = settings;
		}

		public static T Deserialize<T>(string value) { return new JsonReader(value, new JsonReaderSettings()).Deserialize<T>(); }
		public T Deserialize<T>() { return (T)Deserialize(typeof(T)); }
		public object Deserialize(Type type)
		{
			return JsonConvert.DeserializeObject(input, type, JsonFxContract.settings(settings.converters));
		}
	}

	public class JsonWriter
	{
		readonly StringBuilder output;
		readonly JsonWriterSettings settings;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			this.output = output;
			this.settings = settings;
		}

		public void Write(object value)
		{
			output.Append(JsonConvert.SerializeObject(value, JsonFxContract.settings(settings.converters)));
		}
	}

	class JsonFxContract : DefaultContractResolver
	{
		static readonly JsonFxContract instance = new JsonFxContract();

		internal static JsonSerializerSettings settings(List<JsonConverter> converters)
		{
			JsonSerializerSettings s = new JsonSerializerSettings
			{
				ContractResolver = instance,
				DateTimeZoneHandling = DateTimeZoneHandling.Utc,
				MissingMemberHandling = MissingMemberHandling.Ignore,
			};
			s.Converters.Add(new StringEnumConverter());
			foreach (JsonConverter c in converters) s.Converters.Add(new Adapter(c));
			return s;
		}

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			List<MemberInfo> members = new List<MemberInfo>();
			members.AddRange(objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly));
			members.AddRange(objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0));
			return members;
		}

		/// <summary>Hands a type that a JsonFx converter claims to it, through a dictionary of its members.</summary>
		class Adapter : Newtonsoft.Json.JsonConverter
		{
			readonly JsonConverter converter;
			public Adapter(JsonConverter converter) { this.converter = converter; }

			public override bool CanConvert(Type objectType) { return converter.CanConvert(objectType); }

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				if (token.Type == JTokenType.Null) return objectType.IsValueType ? Activator.CreateInstance(objectType) : null;
				// Each member value is cast to JValue, so a member holding an object or array
				// throws here. JsonFx instead passes such members to the converter as nested
				// dictionaries and arrays.
				Dictionary<string, object> values = ((JObject)token).Properties().ToDictionary(p => p.Name, p => ((JValue)p.Value).Value);
				return converter.ReadJson(objectType, values);
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
			{
				serializer.Serialize(writer, converter.WriteJson(value.GetType(), value));
			}
		}
	}
}
