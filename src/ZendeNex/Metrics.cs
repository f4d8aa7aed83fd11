using jQueryApi;

namespace ZendeNex {
	/// <summary>
	/// The document's size in px.
	/// </summary>
	public static class Metrics {
		public static int DocumentWidth() {
			return jQuery.Document.GetWidth();
		}

		public static int DocumentHeight() {
			return jQuery.Document.GetHeight();
		}
	}
}
