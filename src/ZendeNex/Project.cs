namespace ZendeNex {
	/// <summary>
	/// The site's settings in Config. The start page sets the paths; until then they are null.
	/// </summary>
	public class Project {
		public static Project Config = new Project();

		public string SessionPath;
		public string AppPath;
		public string ImgPath2;
		public bool Debug;

		/// <summary>
		/// The signed-in member's name; null while nobody is signed in.
		/// </summary>
		public string UserName { get { return BrowserUser.Session.user; } }
	}
}
