using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

/// <summary>
/// JSON serializer.
/// サーバーの返答をモデルに読み込み、モデルをJSONに書き出す
/// </summary>
/// <remarks>
/// Only public instance fields are read and written, by their names. Enums are numbers. A number
/// reads into any numeric or enum field, and a string of digits does too (the dates that arrive
/// as "YYMMDDhhmmss" into long fields); an object or array read into a string field keeps its JSON
/// text. A field missing from the JSON keeps its default, and a key with no field is skipped. A
/// value that implements IJSONFieldValue writes itself.
/// </remarks>
public static class JSONSerializer
{
	private static readonly string TAG = "JSONSerializer";

	private static Dictionary<Type, FieldInfo[]> fieldTable = new Dictionary<Type, FieldInfo[]>();

	/// <summary>
	/// Returns the default of T (null for a model) when json is empty or cannot be read.
	/// </summary>
	public static T Deserialize<T>(string json)
	{
		if (string.IsNullOrEmpty(json)) {
			return default(T);
		}
		try {
			object value = ToValue(Parse(json), typeof(T));
			return value == null ? default(T) : (T)value;
		} catch (Exception e) {
			UnityEngine.Debug.LogWarning(TAG + ": " + e.Message);
			return default(T);
		}
	}

	public static string Serialize<T>(T obj)
	{
		JsonWriter writer = new JsonWriter();
		// Without validation a bare number or string can be written too.
		writer.Validate = false;
		Write(writer, obj);
		return writer.ToString();
	}

	//----------------------------------------------------
	// 読み込み
	//----------------------------------------------------

	/// <summary>
	/// Read as the one item of an array, as LitJson reads no bare number, string or null.
	/// </summary>
	private static JsonData Parse(string json)
	{
		return JsonMapper.ToObject("[" + json + "]")[0];
	}

	private static object ToValue(JsonData data, Type type)
	{
		if (data == null) {
			return null;
		}
		Type nullable = Nullable.GetUnderlyingType(type);
		if (nullable != null) {
			type = nullable;
		}
		if (type == typeof(JsonData)) {
			return data;
		}
		if (type == typeof(object)) {
			return ToPlain(data);
		}
		if (type == typeof(string)) {
			if (data.IsString) return (string)data;
			if (data.IsArray || data.IsObject) return data.ToJson();
			return Convert.ToString(ToPlain(data), CultureInfo.InvariantCulture);
		}
		if (type.IsEnum) {
			if (data.IsString && !IsNumber((string)data)) {
				return Enum.Parse(type, (string)data, true);
			}
			return Enum.ToObject(type, Convert.ToInt64(ToNumber(data), CultureInfo.InvariantCulture));
		}
		if (type == typeof(bool)) {
			if (data.IsBoolean) return (bool)data;
			if (data.IsString) return ((string)data).ToLowerInvariant() == "true" || ((string)data) == "1";
			return Convert.ToDouble(ToNumber(data), CultureInfo.InvariantCulture) != 0;
		}
		if (type.IsPrimitive || type == typeof(decimal)) {
			return Convert.ChangeType(ToNumber(data), type, CultureInfo.InvariantCulture);
		}
		if (type.IsArray) {
			Type element = type.GetElementType();
			List<JsonData> items = Items(data);
			if (items == null) return null;
			Array array = Array.CreateInstance(element, items.Count);
			for (int i = 0; i < items.Count; i++) {
				array.SetValue(ToElement(items[i], element), i);
			}
			return array;
		}
		if (typeof(IDictionary).IsAssignableFrom(type)) {
			if (!data.IsObject) return null;
			Type[] args = type.IsGenericType ? type.GetGenericArguments() : new Type[] { typeof(string), typeof(object) };
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
			foreach (string key in data.Keys) {
				dictionary[ToValue(new JsonData(key), args[0])] = ToElement(data[key], args[1]);
			}
			return dictionary;
		}
		if (typeof(IList).IsAssignableFrom(type)) {
			Type element = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
			List<JsonData> items = Items(data);
			if (items == null) return null;
			IList list = (IList)Activator.CreateInstance(type);
			foreach (JsonData item in items) {
				list.Add(ToElement(item, element));
			}
			return list;
		}
		if (!data.IsObject) {
			return null;
		}
		object model = Activator.CreateInstance(type, true);
		foreach (FieldInfo field in Fields(type)) {
			if (!data.ContainsKey(field.Name)) continue;
			object value = ToValue(data[field.Name], field.FieldType);
			// A null keeps a value-type field at its default.
			if (value != null || !field.FieldType.IsValueType) {
				field.SetValue(model, value);
			}
		}
		return model;
	}

	/// <summary>
	/// An element that is null becomes the element type's default.
	/// </summary>
	private static object ToElement(JsonData data, Type type)
	{
		object value = ToValue(data, type);
		if (value == null && type.IsValueType) {
			value = Activator.CreateInstance(type);
		}
		return value;
	}

	/// <summary>
	/// The items of an array; an object's values count as items too, so an empty object reads as an
	/// empty list.
	/// </summary>
	private static List<JsonData> Items(JsonData data)
	{
		if (!data.IsArray && !data.IsObject) {
			return null;
		}
		List<JsonData> items = new List<JsonData>();
		if (data.IsArray) {
			for (int i = 0; i < data.Count; i++) items.Add(data[i]);
		} else {
			foreach (string key in data.Keys) items.Add(data[key]);
		}
		return items;
	}

	private static object ToNumber(JsonData data)
	{
		if (data.IsInt) return (int)data;
		if (data.IsLong) return (long)data;
		if (data.IsDouble) return (double)data;
		if (data.IsBoolean) return (bool)data ? 1 : 0;
		if (data.IsString) {
			string text = ((string)data).Trim();
			long l;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
			double d;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
			return 0;
		}
		throw new FormatException("not a number: " + data.ToJson());
	}

	private static bool IsNumber(string text)
	{
		double d;
		return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
	}

	private static object ToPlain(JsonData data)
	{
		if (data.IsString) return (string)data;
		if (data.IsBoolean) return (bool)data;
		if (data.IsInt || data.IsLong || data.IsDouble) return ToNumber(data);
		return data;
	}

	private static FieldInfo[] Fields(Type type)
	{
		FieldInfo[] fields;
		lock (fieldTable) {
			if (!fieldTable.TryGetValue(type, out fields)) {
				List<FieldInfo> list = new List<FieldInfo>();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					if (!field.IsInitOnly) list.Add(field);
				}
				fields = list.ToArray();
				fieldTable[type] = fields;
			}
		}
		return fields;
	}

	//----------------------------------------------------
	// 書き出し
	//----------------------------------------------------

	private static void Write(JsonWriter writer, object value)
	{
		if (value == null) {
			writer.Write((string)null);
		} else if (value is IJSONFieldValue) {
			Write(writer, Parse(((IJSONFieldValue)value).Serialize()));
		} else if (value is JsonData) {
			((JsonData)value).ToJson(writer);
		} else if (value is string) {
			writer.Write((string)value);
		} else if (value is bool) {
			writer.Write((bool)value);
		} else if (value is Enum) {
			writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		} else if (value is int || value is short || value is ushort || value is byte || value is sbyte) {
			writer.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
		} else if (value is long || value is uint) {
			writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		} else if (value is ulong) {
			writer.Write((ulong)value);
		} else if (value is float || value is double) {
			writer.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
		} else if (value is decimal) {
			writer.Write((decimal)value);
		} else if (value is IDictionary) {
			writer.WriteObjectStart();
			foreach (DictionaryEntry entry in (IDictionary)value) {
				object key = entry.Key is Enum ? Convert.ToInt64(entry.Key, CultureInfo.InvariantCulture) : entry.Key;
				writer.WritePropertyName(Convert.ToString(key, CultureInfo.InvariantCulture));
				Write(writer, entry.Value);
			}
			writer.WriteObjectEnd();
		} else if (value is IEnumerable) {
			writer.WriteArrayStart();
			foreach (object item in (IEnumerable)value) {
				Write(writer, item);
			}
			writer.WriteArrayEnd();
		} else if (value.GetType().IsPrimitive || value is DateTime) {
			writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
		} else {
			writer.WriteObjectStart();
			foreach (FieldInfo field in Fields(value.GetType())) {
				writer.WritePropertyName(field.Name);
				Write(writer, field.GetValue(value));
			}
			writer.WriteObjectEnd();
		}
	}
}
