/*
 * Shows a login or user-settings page in a fixed iframe above a page-wide hider, then reloads the
 * session and reports whether a user is present. The static constructor fills the URLs and window
 * settings only once the config has a session path. LoginSub closes any open frame, records the
 * prior login state and stores a completion callback as window.LoginFn. That callback tears the
 * frame down, reloads the session and raises the logged-in or logged-out event only when the state
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;

namespace ZendeNex {
	public static class PxUser {

		const string Css = @"
.LoginDiv {
    position: fixed;
    top: 50px;
    left: 50px;
    width: 320px;
    height: 520px;
    background: black;
    border: 1px solid black;
}
.LoginIFrame {
    width: 320px;
    height: 480px;
    border: none;
}
.LoginDiv label {
    display: block;
    color: white;
    background: black;
    font-size: 18px;
    text-align: center;
}
.LoginDiv label:before {
    display: block;
    position: relative;
    float: left;
    content: ' ';
    width: 24px;
    height: 24px;
    background-size: contain;
    background-color: #000;
    background: url('/sytenex/base/images/pirate-lock15.png') no-repeat center;
}
a.CloseLoginFrame {
    float: right;
    width: 20px;
    color: #FFF;
    font-family: arial;
    font-size: 18px;
    font-weight: normal;
}
";

		public const string UserLoggedInEv = "PxUserLoggedIn";

		public const string UserLoggedOutEv = "PxUserLoggedOut";

		public static string LoginUrl;

		public static string SettingsUrl;

		public static string LoginWinName;

		public static string WindowFeatures;

		static WindowInstance _loginWin;
		static string _thisUrl;
		static jQueryObject _iFrameEl;
		static object _title;

		[AlternateSignature]
		public static extern void TryLogin();

		[AlternateSignature]
		public static extern void Login();

		[AlternateSignature]
		public static extern void Login(Action<bool> fn);

		[AlternateSignature]
		public static extern void Login(Action<bool> fn, jQueryObject el);

		[AlternateSignature]
		static extern void OpenWin();

		/// <summary>
		/// WaitOn delays this until SessionPath is set, so LoginUrl and the other settings stay
		/// null before that.
		/// </summary>
		static PxUser() {
			Snsb.WaitOn(() => {
				MyCss.AddStyleOnce(typeof(PxUser).FullName, Css);
				LoginUrl = Uri.Join(Project.Config.SessionPath, "login.php");
				SettingsUrl = Uri.Join(Project.Config.SessionPath, "user_settings.php");
				LoginWinName = "MelneBexLogin";
				WindowFeatures = "toolbar=no,scrollbars=yes,resizable=yes,location=no,status=no,menubar=no,width=320,height=480";
			}, () => { return Project.Config.SessionPath != null; });
		}
		public static bool IsLoggedIn {
			get { return (BrowserUser.Session.userId != null); }
		}
		public static void TryLogin(Action<bool> fn) {
			// A null callback becomes a no-op, so later calls need no null checks; when a user id
			// is already present it reports true without opening anything.
			fn = fn ?? delegate { };
			if (BrowserUser.Session.userId == null) {
				Login(fn);
			}
			else fn(true);
		}

		// no window title -- corner X for closing login iframe
		public static void Login(Action<bool> fn, string title) {
			_title = title ?? "";
			fn = fn ?? delegate { };
			_thisUrl = LoginUrl;
			LoginSub(fn);
		}

		public static void Settings() {
			_thisUrl = SettingsUrl;
			_title = "";
			LoginSub(delegate { });
		}

		static void LoginSub(Action<bool> fn) {
			Close();
			// Captured before the frame opens so the callback can compare: no user before and a
			// user after triggers UserLoggedInEv, and the reverse triggers UserLoggedOutEv.
			bool wasLoggedIn = (BrowserUser.Session.user != null);
			Action lgFn = delegate { // call back to here for login
				new Await()
				.AddAw(BrowserUser.ReloadSessionAw)
				.AddDx(a => {
					if (BrowserUser.Session.user != null) {
						if (!wasLoggedIn) jQuery.Document.Trigger(UserLoggedInEv);
						fn(true);
					}
					else {
						if (wasLoggedIn) jQuery.Document.Trigger(UserLoggedOutEv);
						fn(false);
					}
				}).Commit();
			};
			// This callback is stored as window.LoginFn; when invoked it closes the frame and
			// deletes both window globals before reloading the session.
			OpenIFrame(delegate {
				Close();
				Type.DeleteField(Window.Self, "LoginFn");
				Type.DeleteField(Window.Self, "LoginWin");
				lgFn();
			});
			BrowserUser.ReloadSessionAw(Await.AsyncAw);
		}

		static void OpenWin(Action fn) {
			// Places the popup 50 pixels below and right of this window's screen position, falling
			// back to LoginUrl when no page was chosen.
			_loginWin = Window.Open(_thisUrl ?? LoginUrl, LoginWinName, WindowFeatures + String.Format(",top={0},left={1}", PosTop() + 50, PosLeft() + 50));
			Script.Literal("window.LoginWin = {0}", _loginWin);
			if (fn != null) Script.Literal("{0}['LoginFn'] = {1}", Window.Self, fn);
			Snsb.Defer(delegate {
				Script.Literal("{0}.focus()", _loginWin);
			}, 300);
		}

		static void OpenIFrame(Action fn) {
			// _title may be empty, a string or already a jQuery object: empty becomes a close
			// link, a string is wrapped in a span, and anything else is appended unchanged.
			if (Snsb.IsEmpty(_title)) {
				_title = jQuery.FromHtml("<a class='CloseLoginFrame' title='close'>✕</a>")
				.Click(a => Close());
			}
			else if (Type.GetScriptType(_title) == "string") {
				_title = jQuery.FromHtml(String.Format("<span>{0}</span>", _title));
			}
			// Hider for login popup iframe 
			Surface.Hider(true);
			_iFrameEl = jQuery.FromHtml("<div class='LoginDiv AboveHider'><label></label><iframe class='LoginIFrame' frameborder='none'></iframe></div>")
			.AppendTo(Document.Body);
			jQuery.Select("label", _iFrameEl)
			.Append((jQueryObject)_title);
			jQueryObject iframeEl = _iFrameEl.Find("iframe");
			iframeEl.Attribute("src", _thisUrl ?? LoginUrl);
			// Takes the raw iframe's contentWindow so opener can be set on it after the deferral
			// below.
			var iFrameWin = (WindowInstance)Script.Literal("{0}[0].contentWindow", iframeEl);
			// We must wait for iframe to load this domain.
			Snsb.Defer(delegate {
				// then set opener -- doesn't stick unless we do it after the iframe has login.php data
				Type.SetField(iFrameWin, "opener", Window.Self);
			});
			if (fn != null) Script.Literal("{0}['LoginFn'] = {1}", Window.Self, fn);
		}
		public static void Close() {
			// Nulling _iFrameEl makes a repeated Close a no-op, so the hider is switched off only
			// once per frame.
			if (_loginWin != null) _loginWin.Close();
			_loginWin = null;
			if (_iFrameEl != null) {
				_iFrameEl.Remove();
				_iFrameEl = null;
				Surface.Hider(false);
			}
		}
		public static int PosTop() {
			// parseInt of the first truthy value among screenY, screenTop and 0.
			return (int)Script.Literal("parseInt(window.screenY || window.screenTop || 0)");
		}

		public static int PosLeft() {
			return (int)Script.Literal("parseInt(window.screenX || window.screenLeft || 0)");
		}
	}
}
