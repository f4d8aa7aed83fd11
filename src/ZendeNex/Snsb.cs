using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;

namespace ZendeNex {
	/// <summary>
	/// Small helpers that the library shares: later calls, polling, ids and the visitor.
	/// </summary>
	public static class Snsb {
		const string GuestIdKey = "Snsb.GuestId";
		const string MouseEvents = "mousedown mouseup click dblclick contextmenu mousemove mouseover mouseout mouseenter mouseleave wheel touchstart touchmove touchend touchcancel";

		/// <summary>
		/// Raised each time Surface removes a hider.
		/// </summary>
		public static int SvCnt;

		[AlternateSignature]
		public static extern void Defer(Action fn);

		/// <summary>
		/// Runs fn after ms milliseconds, or on the next turn.
		/// </summary>
		public static void Defer(Action fn, int ms) {
			Script.Literal("setTimeout({0}, {1})", fn, ms);
		}

		[AlternateSignature]
		public static extern void WaitOn(Action fn, Func<bool> cond);

		/// <summary>
		/// Polls cond, a function or a selector string, and calls fn(true), or fn with the elements
		/// found, once it holds; where maxWait is given, fn(false) once maxWait ms pass without it.
		/// </summary>
		public static void WaitOn(Action<object> fn, Func<bool> cond, int maxWait) {
			double start = Date.Now.GetTime();
			Action poll = null;
			poll = delegate {
				object found = true;
				if (Type.GetScriptType(cond) == "string") {
					jQueryObject el = jQuery.Select((string)(object)cond);
					found = el.Length > 0 ? el : null;
				}
				else if (!cond()) found = null;
				if (found != null) fn(found);
				else if (maxWait > 0 && Date.Now.GetTime() - start >= maxWait) fn(false);
				else Defer(poll, 25);
			};
			poll();
		}

		/// <summary>
		/// null, undefined, "" and an empty array are empty; [null] is not.
		/// </summary>
		public static bool IsEmpty(object x) {
			return x == null || (string)x == "" || (jQuery.IsArray(x) && ((List<object>)x).Length == 0);
		}

		/// <summary>
		/// A fresh random id each read.
		/// </summary>
		public static string NewGuid { get { return (string)Script.Literal("crypto.randomUUID()"); } }

		/// <summary>
		/// The signed-in member's id; while nobody is signed in, a guest id made once and kept in
		/// the browser's local storage.
		/// </summary>
		public static string MasterId {
			get {
				if (IsPxUser) return BrowserUser.Session.userId;
				string id = (string)Script.Literal("localStorage.getItem({0})", GuestIdKey);
				if (id == null) {
					id = "guest-" + NewGuid;
					Script.Literal("localStorage.setItem({0}, {1})", GuestIdKey, id);
				}
				return id;
			}
		}

		public static bool IsPxUser { get { return BrowserUser.Session.userId != null; } }

		/// <summary>
		/// Cancels every mouse and touch event on el.
		/// </summary>
		public static void SwallowAllMouseEvents(jQueryObject el) {
			el.Bind(MouseEvents, CancelEvent);
		}

		/// <summary>
		/// No default action, no propagation.
		/// </summary>
		public static void CancelEvent(jQueryEvent e) {
			e.PreventDefault();
			e.StopPropagation();
		}
	}
}
