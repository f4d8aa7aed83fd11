using System;
using System.Collections.Generic;
using System.Serialization;

namespace ZendeNex {
	public static class Files {
		/// <summary>
		/// The fields that jQuery posts: a string as it is, any other value as its JSON, which the
		/// server script decodes.
		/// </summary>
		public static Dictionary Data(Dictionary fields) {
			var rv = new Dictionary();
			foreach (KeyValuePair<string, object> kv in fields) {
				rv[kv.Key] = Type.GetScriptType(kv.Value) == "string" ? kv.Value : Json.Stringify(kv.Value);
			}
			return rv;
		}
	}
}
