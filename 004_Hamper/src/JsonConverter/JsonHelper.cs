using Newtonsoft.Json;

namespace JsonConverter
{
	/// <summary>
	/// Converts objects to JSON formatted strings
	/// </summary>
	public static class JsonHelper
	{
		/// <summary>
		/// Serializes with the default Json.NET settings, so the output uses the members' own names
		/// and no custom converters apply.
		/// </summary>
		public static string ConvertObjectToJson<T>(T obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public static T ConvertJsonToObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
