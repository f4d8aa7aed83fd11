namespace ZendeNex {
	public static class Inform {
		/// <summary>
		/// Logs the message, formatted as String.Format does, as an error.
		/// </summary>
		public static void Error(string format, params object[] args) {
			Script.Literal("console.error(ss.format.apply(null, arguments))");
		}
	}
}
