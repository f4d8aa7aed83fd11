using System.Serialization;

namespace ZendeNex {
	/// <summary>
	/// The browser's session storage.
	/// </summary>
	public static class Storage {
		public static void SetSession(string key, object value, bool json) {
			Script.Literal("sessionStorage.setItem({0}, {1})", key, json ? Json.Stringify(value) : value);
		}

		/// <summary>
		/// Null where nothing is kept under key.
		/// </summary>
		public static object GetSession(string key, bool json) {
			string s = (string)Script.Literal("sessionStorage.getItem({0})", key);
			return json && s != null ? Json.Parse(s) : s;
		}
	}
}
