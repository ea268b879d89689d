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
/// reads into any numeric or enum field; any other value read into a string field keeps its JSON
/// text. A field missing from the JSON keeps its default, and a key with no field is skipped.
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
		if (type == typeof(string)) {
			if (data.IsString) return (string)data;
			return data.ToJson();
		}
		if (type.IsEnum) {
			return Enum.ToObject(type, Convert.ToInt64(ToNumber(data), CultureInfo.InvariantCulture));
		}
		if (type == typeof(bool)) {
			return (bool)data;
		}
		if (type.IsPrimitive) {
			return Convert.ChangeType(ToNumber(data), type, CultureInfo.InvariantCulture);
		}
		if (type.IsArray) {
			if (!data.IsArray) return null;
			Type element = type.GetElementType();
			Array array = Array.CreateInstance(element, data.Count);
			for (int i = 0; i < data.Count; i++) {
				array.SetValue(ToElement(data[i], element), i);
			}
			return array;
		}
		if (typeof(IDictionary).IsAssignableFrom(type)) {
			if (!data.IsObject) return null;
			Type element = type.GetGenericArguments()[1];
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
			foreach (string key in data.Keys) {
				dictionary[key] = ToElement(data[key], element);
			}
			return dictionary;
		}
		if (typeof(IList).IsAssignableFrom(type)) {
			if (!data.IsArray) return null;
			Type element = type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(type);
			for (int i = 0; i < data.Count; i++) {
				list.Add(ToElement(data[i], element));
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

	private static object ToNumber(JsonData data)
	{
		if (data.IsInt) return (int)data;
		if (data.IsLong) return (long)data;
		if (data.IsDouble) return (double)data;
		throw new FormatException("not a number: " + data.ToJson());
	}

	private static FieldInfo[] Fields(Type type)
	{
		FieldInfo[] fields;
		lock (fieldTable) {
			if (!fieldTable.TryGetValue(type, out fields)) {
				fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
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
		} else if (value is string) {
			writer.Write((string)value);
		} else if (value is bool) {
			writer.Write((bool)value);
		} else if (value is int) {
			writer.Write((int)value);
		} else if (value is IDictionary) {
			writer.WriteObjectStart();
			foreach (DictionaryEntry entry in (IDictionary)value) {
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value);
			}
			writer.WriteObjectEnd();
		} else if (value is IEnumerable) {
			writer.WriteArrayStart();
			foreach (object item in (IEnumerable)value) {
				Write(writer, item);
			}
			writer.WriteArrayEnd();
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
