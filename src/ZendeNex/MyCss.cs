using System.Runtime.CompilerServices;
using jQueryApi;

namespace ZendeNex {
	public static class MyCss {
		static readonly Dictionary Added = new Dictionary();

		[AlternateSignature]
		public static extern void AddStyleOnce(string css);

		/// <summary>
		/// Adds a style element with css once per key; the css itself is the key when none is given.
		/// </summary>
		public static void AddStyleOnce(string key, string css) {
			if (Arguments.Length < 2) css = key;
			if (Added[key] != null) return;
			Added[key] = true;
			jQuery.FromHtml("<style/>").Text(css).AppendTo("head");
		}
	}
}
