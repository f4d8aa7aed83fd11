/*
 * Loads the TinyMCE script and its jQuery plugin, registers a list-forcing plugin, and wraps
 * per-editor calls on the global tinymce object. Preload has to run for InitAw to finish, because
 * InitAw's pipeline polls the _loaded flag that Preload sets last. InitAw applies a copy of the
 * option set to the selector and then waits until an editor with the derived id exists. BailoutAw
 * checks the pipeline result after each wait and aborts with a popup when the result is false. The
 * other helpers look up an editor by id with tinymce.get and call one of its methods.
 */
namespace ZendeNex
{
	using System;
	using System.Collections.Generic;
	using System.Html;
	using System.Runtime.CompilerServices;
	using jQueryApi;
	
    public class TinyMce
    {
        const string TinyMceUrl = "https://tinymce.cachefly.net/4.0/tinymce.min.js";
        const string TinyMcejQueryUrl = "https://tinymce.cachefly.net/4.0/jquery.tinymce.min.js";
		// common editor mode options
		public static readonly Dictionary<string, object> SimpleEdit = new Dictionary<string, object>(
			"mode", "textareas",
			"menubar", false,
			"statusbar", false,
			"toolbar", "undo redo | bold italic | bullist numlist | link image",
			"plugins", new List<string>(new string[] {"autolink", "lists", "link", "image", "contextmenu" })
		);
		/// <summary>
		/// Names the forcelist plugin from ListPlugin, so content is kept inside the list type
		/// given by forcelist_container; valid_elements limits markup to list and inline tags.
		/// </summary>
		public static readonly Dictionary<string, object> ListEdit = new Dictionary<string, object>(
			"mode", "textareas",
			"menubar", false,
			"statusbar", false,
			"forcelist_container", "ol",
			"valid_elements", "ol[*],ul[*],li[*],-a[*],img[*],span[*],em[*],strong[*],b[*],italic[*]",
			"toolbar", "undo redo bold italic link",
			"plugins", new List<string>(new string[] {"autolink", "lists", "link", "forcelist", "noneditable" })
		);
		/// <summary>
		/// Empty, so InitAw with no options passes TinyMCE only its own defaults.
		/// </summary>
		public static readonly Dictionary<string, object> FullEdit = new Dictionary<string, object>();

		// has Preload been called
		static bool _loaded = false;

		//
		// Preload code including jquery plugin and all necessary styles
		//
		public static void Preload() {
			// Steps run in order. ListPlugin needs tinymce.PluginManager, so it waits for
			// window.tinymce, and _loaded is set last so InitAw cannot start before the plugin
			// exists.
			new Await()
				.LoadScript(TinyMceUrl, true)
				.LoadScript(TinyMcejQueryUrl, true)
				.WaitDx( delegate { return (bool)Script.Literal("window.tinymce"); } )
				.AddDx( delegate(Await a) { ListPlugin(); })
				.AddDx( delegate(Await a) { _loaded = true; })
				.Commit();
		}

        [AlternateSignature]
        public static extern void InitAw(Await awp, string selector);

        [AlternateSignature]
        public static extern void InitAw(Await awp, string selector, object options);

		//
		// Establish TinyMCE editor for selector. Uses commit pipeline.
		//
		public static void InitAw(Await awp, string selector, Dictionary<string,object> options) {
			// A null options value, as from the shorter overloads, selects FullEdit.
			options = options ?? FullEdit;
			// jQuery.Extend copies the top-level keys into a new object, so the shared static sets
			// are not changed through opts; nested values such as the plugins list are still
			// shared.
			Dictionary opts = (Dictionary)jQuery.Extend(
				new Dictionary<string,object>(),
				options
			);
			// "#notes" gives the id "notes". Any other selector is used whole as the id, so ".box"
			// is looked up as ".box".
			var id = selector.Substr(0,1) == "#" ? selector.Substr(1) : selector; // which element are we editing?
			// Chained into the caller's Await by Commit(awp). The order is: wait for _loaded,
			// check, apply the jQuery plugin, wait until GetEditor(id) is non-null, check again.
			new Await()
				// wait for global loaded flag (in case preload is racing) for old browsers
				.WaitDx( delegate { return _loaded; } )
				.AddAw( BailoutAw, "1" )
				.AddDx( delegate(Await a) {
					jQuery.Select(selector).Plugin<TinyMCEPlugin>().tinymce(opts);
				})

				.WaitDx( delegate{ return GetEditor(id) != null; } )

				.AddAw( BailoutAw, "2" )

				.Commit(awp);
		}

		/// <summary>
		/// msg ("1" or "2") tells in the log which wait failed. Done lets the pipeline go on, while
		/// Abort stops it.
		/// </summary>
		static void BailoutAw(Await awp, string msg) {
			if (!(bool)awp.Result) {
				Pop.Ok("not able to load TinyMCE console<br>from 3rd party site<br><i>try reloading the page</i>");
				Inform.Error("TinyMce.BailoutAw [{0}]", msg);
				awp.Abort();
			}
			else awp.Done();
		}

		public static void Remove(string selector) {
			Script.Literal("tinymce.remove({0})", selector);
		}

		/// <summary>
		/// Like the helpers below, this calls tinymce.get, which gives null for an unknown id, so
		/// reading a member of the result throws.
		/// </summary>
		public static bool Intialized(string editorId) {
			return (bool)Script.Literal("tinymce.get({0}).initialized", editorId);
		}

		public static bool Clear(string editorId) {
			// In an editor using forcelist, the empty string becomes an empty list through the
			// BeforeSetContent handler.
			return (bool)Script.Literal("tinymce.get({0}).setContent({1})", editorId, "");
		}

		public static bool Insert(string html, string editorId)  {
			return (bool)Script.Literal("tinymce.get({0}).insertContent({1})",editorId,html);
		}

		[AlternateSignature]
		public static extern jQueryObject MceElements(string selector);

		/// <summary>
		/// With no editorId, as from the one-argument form, it searches the active editor's body.
		/// On any exception it runs a debugger statement and returns null.
		/// </summary>
		public static jQueryObject MceElements(string selector, string editorId) {
			// return all elements in the tinymce document matching selector
			try {          
        if (editorId != null) {
          return jQuery.Select(selector, (jQueryObject)Script.Literal("tinymce.get({0}).getBody()",editorId));
        }
        else {
          return jQuery.Select(selector, (jQueryObject)Script.Literal("tinymce.activeEditor.getBody()"));
        }
			} 
			catch {
				Script.Literal("debugger");
			}
			return null;
		}

		public static jQueryObject MceContainer(string editorId) {
			// return the editor container element
			return jQuery.FromElement((Element)Script.Literal("tinymce.get({0}).getContainer()",editorId));
		}

		/// <summary>
		/// Finds the edit area by the div.mce-edit-area class inside the editor container.
		/// </summary>
		public static jQueryObject MceEditArea(string editorId) {
			// return edit area element
			return jQuery.FromElement((Element)Script.Literal("tinymce.get({0}).getContainer()",editorId)).Find("div.mce-edit-area");
		}

		/// <summary>
		/// Returns null for an unknown id, which InitAw's wait relies on. If the call throws, for
		/// example when tinymce is not yet defined, the error is logged and rethrown.
		/// </summary>
		public static object GetEditor(string editorId) {
			try {
				return Script.Literal("tinymce.get({0})", editorId);
			}
			catch (Exception e) {
				Inform.Error("failed to get TinyMCE editor {0}", editorId);
				throw e;
			}
		}

		public static object Close(string editorId) {
			return Script.Literal("tinymce.get({0}).remove()",editorId);
		}

		public static bool IsDirty(string editorId) {
			return (bool)Script.Literal("tinymce.get({0}).isDirty()",editorId);
		}

		public static void ClearDirty(string editorId) {
			var ed = Script.Literal("tinymce.get({0})",editorId);
			// Storing the current raw content as startContent, and clearing TinyMCE 4's dirty flag,
			// makes isDirty report false until the content changes again.
			Script.Literal("{0}.startContent = tinymce.trim({0}.getContent({{format : 'raw', no_events : 1}})); {0}.isNotDirty = true", ed);
		}

		public static object Focus(string editorId) {
			return Script.Literal("tinymce.get({0}).focus()",editorId);
		}

		/// <summary>
		/// Accepts either an editor object or an id string. Selecting the whole body and collapsing
		/// with false leaves the caret at the end.
		/// </summary>
		public static void CursorToEnd(object ed) {
			if (Type.GetScriptType(ed) == "string") ed = GetEditor((string)ed);
			Script.Literal(@"
{0}.selection.select({0}.getBody(), true); // ed is the editor instance
{0}.selection.collapse(false);",
				ed
			);
		}

		//
		// List-Pack 0.5 plugin code
		//
        public static void ListPlugin() {
					// Enter is blocked while the raw content holds an empty list item, so only one
					// blank item exists at a time. BeforeSetContent wraps content in a list unless
					// forcelist_nowrap is set, and on the initial set it replaces the content with
					// an empty list. For example "hello" gives ":hell:", which is not found, so it
					// becomes one li inside an ol. GetContent strips empty items and empty lists,
					// so a blank editor yields "".
					Script.Literal(@"
tinymce.PluginManager.add('forcelist', function(editor, url) {
    editor.on('keydown', function(e) {
        if (e.keyCode != 13) return;
        var content = editor.getContent({format: 'raw'});
        if (content.indexOf('<li><br data-mce-bogus') != -1 || content.indexOf('<li></li>') != -1)
            e.preventDefault();
        //console.log(editor.getContent({format: 'raw'}));
    });
    editor.on('BeforeSetContent', function(e) {
        //console.log(editor.settings.valid_elements);
        // use setting forcelist_container or default to ordered list for unwrapped list
        //console.log('1:' + e.content);
        var lt = editor.settings.forcelist_container || 'ol';
        var content = e.content.replace(/^\s+|\s+$/g, '') || '<'+lt+'>\r\n<li></li>\r\n</'+lt+'>';
        content = e.initial ? '<'+lt+'>\r\n<li></li>\r\n</'+lt+'>' : content;
        var ft = ':'+(content.substr(0,4) || 'not')+':';
        // if not wrapped in a list then wrap it in a list
        if (':<ol>:<ul>:'.indexOf(ft) == -1 && !editor.settings.forcelist_nowrap)
            e.content = '<'+lt+'>\r\n<li>'+ content+'</li>\r\n</'+lt+'>';
        else
            e.content = content;
        //console.log('2:' + e.content);
        delete e.initial;
    });
    editor.on('GetContent', function(e) {
        // trim off any empty list items
        e.content = e.content.replace(/<li>\s*<\/li>\s*/ig, '');
        // wipe out an empty list
        e.content = e.content.replace(/(<ol>|<ul>)\s*(<\/ol>|<\/ul>)/ig, '');
    });
})");
      }

	}

	/// <summary>
	/// Lets C# call the jQuery tinymce plugin on a jQuery object; PreserveCase keeps the lowercase
	/// name in script.
	/// </summary>
	[Imported]
	public abstract class TinyMCEPlugin : jQueryObject
	{
		[PreserveCase, PreserveName]
		public void tinymce(Dictionary options) {}
	}
}
