using System;
using System.Collections;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;

namespace ZendeNex {
	/// <summary>
	/// A chain of steps that run one after another once it is committed. Each step gets the chain
	/// itself and the chain goes on when aw.Done is called. When the chain ends, the await it was
	/// committed into gets its Result, AjaxResult and named values (members whose names do not start
	/// with "_"), and goes on.
	/// </summary>
	public class Await {
		/// <summary>
		/// How long WaitDx waits, in ms, before it goes on with Result false.
		/// </summary>
		public const int WaitLimit = 10000;

		public object Result;
		public object AjaxResult;

		List<Action<Await>> _steps = new List<Action<Await>>();
		List<Action<Await>> _always = new List<Action<Await>>();
		int _ix;
		bool _running;
		Await _parent;

		/// <summary>
		/// A fresh await for a chain that nobody waits on.
		/// </summary>
		public static Await AsyncAw { get { return new Await(); } }

		/// <summary>
		/// Named values, kept on the await itself.
		/// </summary>
		public extern object this[string key] { get; set; }

		[AlternateSignature]
		public extern Await AddAw(Action<Await> fn);

		[AlternateSignature]
		public extern Await AddAw<T>(Action<Await, T> fn, T a);

		/// <summary>
		/// Calls fn(aw, a, b) and goes on when aw.Done is called.
		/// </summary>
		public Await AddAw<T1, T2>(Action<Await, T1, T2> fn, T1 a, T2 b) {
			return AddDl(delegate(Await aw) { fn(aw, a, b); });
		}

		/// <summary>
		/// Calls fn(aw) and goes on when aw.Done is called later.
		/// </summary>
		public Await AddDl(Action<Await> fn) {
			_steps.Add(fn);
			return this;
		}

		/// <summary>
		/// Calls fn(aw) and goes straight on.
		/// </summary>
		public Await AddDx(Action<Await> fn) {
			return AddDl(delegate(Await aw) { fn(aw); aw.Done(); });
		}

		/// <summary>
		/// Goes on once cond() is true, with Result true, or after WaitLimit with Result false.
		/// </summary>
		public Await WaitDx(Func<bool> cond) {
			return AddDl(delegate(Await aw) { Snsb.WaitOn(delegate(object ok) { aw.Done(ok); }, cond, WaitLimit); });
		}

		/// <summary>
		/// Loads a script; Result tells whether it loaded. Without cache the address gets a fresh
		/// query so that the browser fetches it again.
		/// </summary>
		public Await LoadScript(string url, bool cache) {
			return AddDl(delegate(Await aw) {
				Element el = Document.CreateElement("script");
				Script.Literal("{0}.onload = function () {{ {1}.done(true); }}; {0}.onerror = function () {{ {1}.done(false); }}; {0}.src = {2}",
					el, aw, cache ? url : url + "?_=" + Date.Now.GetTime());
				Script.Literal("document.head.appendChild({0})", el);
			});
		}

		/// <summary>
		/// Runs fn when the chain ends, done or aborted.
		/// </summary>
		public Await Always(Action<Await> fn) {
			_always.Add(fn);
			return this;
		}

		[AlternateSignature]
		public extern void Commit();

		public void Commit(Await awp) {
			_parent = awp;
			_running = true;
			Done();
		}

		[AlternateSignature]
		public extern void Done();

		/// <summary>
		/// Goes on to the next step, or ends the chain after the last. Done() keeps Result, Done(x)
		/// sets it.
		/// </summary>
		public void Done(object result) {
			if (Arguments.Length > 0) Result = result;
			if (!_running) return;
			if (_ix < _steps.Length) _steps[_ix++](this);
			else End(false);
		}

		/// <summary>
		/// Ends the chain, and the await that it was committed into.
		/// </summary>
		public void Abort() {
			End(true);
		}

		void End(bool aborted) {
			if (!_running) return;
			_running = false;
			foreach (Action<Await> fn in _always) fn(this);
			if (_parent == null) return;
			if (aborted) { _parent.Abort(); return; }
			foreach (KeyValuePair<string, object> kv in (IEnumerable)this) {
				if (kv.Key.CharAt(0) != '_' && Type.GetScriptType(kv.Value) != "function") Type.SetField(_parent, kv.Key, kv.Value);
			}
			_parent.Done();
		}
	}
}
