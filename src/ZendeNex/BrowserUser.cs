using System;
using jQueryApi;

namespace ZendeNex {
	/// <summary>
	/// The browser's session with the site: who is signed in.
	/// </summary>
	public class BrowserUser {
		/// <summary>
		/// The session reply under Project.Config.SessionPath.
		/// </summary>
		public const string SessionReply = "session.php";

		/// <summary>
		/// userId and user are both null while nobody is signed in.
		/// </summary>
		public static BrowserUser Session = new BrowserUser();

		public string userId;
		public string user;

		static bool _locked;

		/// <summary>
		/// Reads the session reply and sets Session, holding the session lock while it does.
		/// </summary>
		public static void ReloadSessionAw(Await awp) {
			_locked = true;
			jQuery.Ajax(new jQueryAjaxOptions {
				Url = Uri.Join(Project.Config.SessionPath, SessionReply), DataType = "json", Cache = false,
				Success = delegate(object data, string textStatus, jQueryXmlHttpRequest request) {
					Session = (BrowserUser)jQuery.Extend(new BrowserUser(), data);
					_locked = false;
					awp.Done();
				},
				Error = delegate(jQueryXmlHttpRequest request, string textStatus, Exception error) {
					Inform.Error("BrowserUser.ReloadSessionAw {0}", textStatus);
					_locked = false;
					awp.Done();
				}
			});
		}

		/// <summary>
		/// awp goes on at once, or once the session reload in flight has ended.
		/// </summary>
		public static void WaitSessionLockAw(Await awp) {
			if (!_locked) awp.Done();
			else Snsb.WaitOn(delegate { awp.Done(); }, delegate { return !_locked; });
		}
	}
}
