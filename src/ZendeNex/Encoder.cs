namespace ZendeNex {
	public static class Encoder {
		/// <summary>
		/// Base64 of the UTF-8 bytes of s.
		/// </summary>
		public static string Encode64(string s) {
			return (string)Script.Literal("btoa(unescape(encodeURIComponent({0})))", s);
		}
	}
}
