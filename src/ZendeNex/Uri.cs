namespace ZendeNex {
	public static class Uri {
		/// <summary>
		/// Joins with one "/" between, e.g. "/app/" and "/x.php" give "/app/x.php".
		/// </summary>
		public static string Join(string path, string name) {
			return (string)Script.Literal(@"{0}.replace(/\/+$/, '') + '/' + {1}.replace(/^\/+/, '')", path, name);
		}
	}
}
