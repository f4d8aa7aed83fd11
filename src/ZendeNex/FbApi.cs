namespace ZendeNex {
	/// <summary>
	/// The Facebook JavaScript SDK is a sign-in service outside this library; a page that wants it
	/// loads it. This only tells whether it is there.
	/// </summary>
	public static class FbApi {
		public static bool Initialized { get { return (bool)Script.Literal("!!window.FB"); } }
	}
}
