/*
 * Describes one stored record: a topic path of up to three segments, a type tag in isa, a payload
 * object, ownership, flags and timestamps. The setters each return the instance so they can be
 * chained. The constructor supplies a fresh guid id, an empty dictionary payload, empty topic
 * segments and the master user id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Html;
using System.Runtime.CompilerServices;

namespace ZendeNex {
	public class SqlThingData {
		public const string AlsoField = "also";
		public const string MoreField = "more";

		public List<string> also;
		public string id;
		public string isa;
		public List<SqlThingData> more;
		public string second;

		public bool secret;
		public object thing;
		public string third;
		public string topic;
		public string userId;
		public double utc_created;
		public double utc_modified;

		public bool fromLocal;
		public bool unsaved;

		[PreserveCase]
		[AlternateSignature]
		public extern SqlThingData Topic(string _topic);

		[PreserveCase][AlternateSignature]
		public extern SqlThingData Topic(string _topic, string _more);

		[AlternateSignature]
		[PreserveCase]
		public extern SqlThingData Isa(string _isa);

		public SqlThingData() {
			id = Snsb.NewGuid;
			thing = new Dictionary();
			topic = second = third = "";
			userId = Snsb.MasterId;
		}

		public string TopicPath {
			get {
				// Segments are added only when truthy in script, so empty or null parts are
				// dropped: topic "a", second "b" and third "" give "/a/b".
				return "/" + topic + ((bool)Script.Literal("{0}", second) ? "/" + second : "") + ((bool)Script.Literal("{0}", third) ? "/" + third : "");
			}
		}

		[PreserveCase]
		public SqlThingData Topic(string _topic, string _more, string _other) {
			topic = _topic;
			// Null segments become empty strings so TopicPath omits them.
			second = _more ?? "";
			third = _other ?? "";
			return this;
		}

		[PreserveCase]
		public SqlThingData Secret(bool _secret) {
			secret = _secret;
			return this;
		}

		[PreserveCase]
		public SqlThingData Thing(object _thing) {
			thing = _thing;
			// isa follows the payload's runtime type name, or becomes empty for a null payload.
			isa = thing == null ? "" : thing.GetType().FullName;
			Rx.TypeClass(thing);
			return this;
		}

		[PreserveCase]
		public SqlThingData Id(string _id) {
			// A null argument keeps the current id, so the constructor's guid survives.
			id = _id ?? id;
			return this;
		}

		[PreserveCase]
		public SqlThingData OnScreen(Jarvis.OnScreen os) {
			if (thing == null) Script.Literal("debugger");
			Type.SetField(thing, "onScreen", os);
			return this;
		}

		[PreserveCase]
		public SqlThingData Isa(Type _type) {
			// A script function counts as a type and its FullName is used; any other argument is
			// treated as a string path that must start with / or | and is stored as is.
			if (Type.GetScriptType(_type) == "function") isa = _type.FullName;
			else {
				Debug.Assert(_type != null && (((string)(object)_type).CharAt(0) == '/' || ((string)(object)_type).CharAt(0) == '|'), "isa non-type must start with / or |");
				isa = (string)(object)_type;
			}
			return this;
		}
	}
}
