/*
 * Runs a callback once window.jQuery exists as a function and an optional readiness test passes,
 * retrying through Snsb.Defer until both hold. After the first success a static flag skips both
 * checks. SytenexReady's test requires FbApi to be initialized, and ReadyAw completes an Await.
 */
using System;
using System.Html;
using ZendeNex;

namespace DrateVan {

	public static class SytenexSite {

		static bool _ready;

		public static bool SytenexTestReady() {
			if (!FbApi.Initialized) return false;
			return true;
		}

		public static void SytenexReady(Action fn) {
			Ready(fn, SytenexTestReady);
		}

		public static void Ready(Action fn, Func<bool> testReady) {
			if (_ready) {
				Script.Literal("window.$ = window.jQuery");
				Snsb.Defer(fn);
			}
			else if (!(bool)Script.Literal("window.jQuery") || (string)Script.Literal("typeof(window.jQuery)") != "function") {
				Snsb.Defer(() => Ready(fn, testReady));
			}
			else if (testReady != null && !testReady()) {
				Snsb.Defer(() => Ready(fn, testReady));
			}
			else {
				Script.Literal("window.$ = window.jQuery");
				_ready = true;
				Snsb.Defer(delegate {
					Script.Literal("window.$ = window.jQuery");
					fn();
				});
			}
		}

		public static void ReadyAw(Await awp) {
			Ready(() => { awp.Done(); }, null);
		}
	}

}
