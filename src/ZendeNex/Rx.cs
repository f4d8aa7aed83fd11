using System;
using jQueryApi;

namespace ZendeNex {
	/// <summary>
	/// Keeps the class of data that goes through JSON.
	/// </summary>
	public static class Rx {
		/// <summary>
		/// The member that holds the class's script name.
		/// </summary>
		public const string ClassKey = "rxClass";

		/// <summary>
		/// Marks an instance of a class with its class's script name; a plain object stays as it is.
		/// </summary>
		public static void TypeClass(object o) {
			if (o == null) return;
			string name = o.GetType().FullName;
			if (name != "Object") Type.SetField(o, ClassKey, name);
		}

		/// <summary>
		/// Marked data becomes an instance of its class again; unmarked data is given back as it is.
		/// </summary>
		public static object ReClass(object o) {
			if (o == null) return null;
			string name = (string)((Dictionary)o)[ClassKey];
			if (name == null) return o;
			return jQuery.Extend(Script.Eval("new " + name), o);
		}

		/// <summary>
		/// The JSON of o's public data: no functions, no members whose names start with "_".
		/// </summary>
		public static string PublicStringify(object o) {
			return (string)Script.Literal("JSON.stringify({0}, function (k, v) {{ return k.charAt(0) == '_' || typeof v == 'function' ? undefined : v; }})", o);
		}
	}
}
