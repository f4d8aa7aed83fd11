using System.Html;
using jQueryApi;

namespace ZendeNex {
	public static class Pop {
		/// <summary>
		/// A message box over the hider with html and an OK button that closes it.
		/// </summary>
		public static void Ok(string html) {
			Surface.Hider(true);
			jQueryObject box = jQuery.FromHtml("<div class='PopOk AboveHider' style='position:fixed;top:100px;left:50%;width:300px;margin-left:-170px;padding:20px;background:#fff;text-align:center;'><p></p><button>OK</button></div>")
				.AppendTo(Document.Body);
			box.Find("p").Html(html);
			box.Find("button").Click(delegate {
				box.Remove();
				Surface.Hider(false);
			});
		}
	}
}
