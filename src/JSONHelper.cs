using Newtonsoft.Json;


namespace QuaroNex
{
	/// <summary>
	/// 序列化反序列化帮助类
	/// </summary>
	public static class JSONHelper
	{
		/// <summary>
		/// 序列化对象
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string JsonSerializer(object obj)
		{
			// Uses Newtonsoft default settings, so property names stay as declared.
			return JsonConvert.SerializeObject(obj);
		}

		/// <summary>
		/// 把json数据序列化成一个对象
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="data"></param>
		/// <returns></returns>
		public static T DeserializeObject<T>(string data)
		{
			// Returns default(T) for empty JSON input ("null").
			return JsonConvert.DeserializeObject<T>(data);
		}
	}

}
