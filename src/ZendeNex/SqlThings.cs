/*
 * Stores, fetches, searches and deletes records by POSTing to a server script, with each step
 * chained on Await objects. The public methods build a key dictionary and call RawTransactAw once
 * the browser session lock is free. RawTransactAw posts those keys together with base64-encoded
 * serialized content, then completes the await with the returned content or an empty list. The
 * retrieve and search methods share the _isLoading flag, so a call made while another is in flight
 * is deferred and retried. Secret requests from a non-Px user, and server login errors once a
 * handler is registered, raise the LoginErr event; its handler may answer from session storage
 * through RawLocalTransactEw or retry with the redo action.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Serialization;
using jQueryApi;


namespace ZendeNex {
  [IgnoreNamespace] public static class SqlThings {  // from sql.things.php PHP
    public const string LoginErrEw = "LoginErr.SqlThings";
    public const string ThingKey = "TheThing";

    public const string SqlReturnKey = "SqlReturn";
    public const string DataResultKey = "DataResult";




    /// <summary>
    /// Joins the configured application path with the name of the server script that every
    /// transaction posts to.
    /// </summary>
    public static string ThingUrl { get { return Uri.Join(Project.Config.AppPath, "sql.things.php"); } }

    /// <summary>
    /// Rebuilds a typed object from the record's thing through Rx.ReClass, and falls back to an
    /// empty Dictionary when that yields null.
    /// </summary>
    public static object FromType(SqlThingData td) {
      return Rx.ReClass(td.thing) ?? new Dictionary();
    }

    /// <summary>
    /// When the list, its first record or that record's thing is null, evaluates "new " plus the
    /// type's full name to return a fresh instance of the requested type; otherwise converts only
    /// the first record.
    /// </summary>
    public static object FromResult(object list, System.Type tp) {
      var lst = (List<SqlThingData>)list;
      if (lst == null || lst[0] == null || lst[0].thing == null)
        return Script.Eval("new " + tp.FullName);

      return FromType(lst[0]);
    }

    /// <summary>
    /// Returns a one-element list holding a fresh instance of tp when there is no usable first
    /// record; otherwise returns one converted object per record, in order.
    /// </summary>
    public static object ListFromResult(object list, System.Type tp) {
      var lst = (List<SqlThingData>)list;
      if (lst == null || lst[0] == null || lst[0].thing == null)
        return new List<object>(Script.Eval("new " + tp.FullName));

      var rv = new List<object>();
      foreach (SqlThingData td in lst) {
        rv.Add(FromType(td));
      }
      return rv;
    }

    /// <summary>
    /// Returns the first record itself, or a new empty SqlThingData when the list or its first
    /// entry is null.
    /// </summary>
    public static SqlThingData ResultWrapper(object list) {
      var lst = (List<SqlThingData>)list;
      if (lst == null || lst[0] == null)
        return new SqlThingData();

      return lst[0];
    }

    public static object ThingAt(List<SqlThingData> list, int idx) {
      return FromType(list[idx]);
    }


    /// <summary>
    /// Reply used when the server returns no data or the request fails; its empty content list is
    /// what awaits complete with on those paths.
    /// </summary>
    static readonly Dictionary DefaultResult = new Dictionary("result", false, "content", new List<object>());


    [AlternateSignature]
    public static extern List<string> AlsoIdList(Dictionary dictWithIdKeys);
    /// <summary>
    /// Wraps each id in parentheses, so ["a","b"] becomes ["(a)","(b)"]; when given a non-array,
    /// the alternate signature's dictionary is assumed and its keys are wrapped instead.
    /// </summary>
    public static List<string> AlsoIdList(List<string> ids) {
      var rv = new List<string>();
      if (jQuery.IsArray(ids)) {
        foreach (string id in ids) { rv.Add("(" + id + ")"); }
        return rv;
      }

      var keys = (Dictionary)(object)ids;
      foreach (KeyValuePair<string, object> kv in keys) { rv.Add("(" + kv.Key + ")"); }
      return rv;
    }





    [AlternateSignature]
    public static extern void StoreTopic(string topic, object thing);
    [AlternateSignature]
    public static extern void StoreTopic(string topic, object thing, bool secret);

    /// <summary>
    /// Fire-and-forget store on Await.AsyncAw; a null id keeps whatever id a new SqlThingData
    /// starts with.
    /// </summary>
    public static void StoreTopic(string topic, object thing, bool secret, string id) {
      var td = new SqlThingData();

      td.topic = topic;
      td.thing = thing;
      td.secret = secret;
      td.id = id ?? td.id;

      StoreThingAw(Await.AsyncAw, td);
    }

    [AlternateSignature]
    public static extern void StoreTopicAw(Await awp, string topic, object thing, bool secret);

    /// <summary>
    /// Same as StoreTopic but chained on the caller's await, so the caller can wait for the insert.
    /// </summary>
    public static void StoreTopicAw(Await awp, string topic, object thing, bool secret, string id) {
      var td = new SqlThingData();

      td.topic = topic;
      td.thing = thing;
      td.secret = secret;
      td.id = id ?? td.id;

      StoreThingAw(awp, td);
    }





    [AlternateSignature]
    public static extern void StoreThing(ThingStore thingOpt);

    /// <summary>
    /// Runs StoreThingAw on Await.AsyncAw, without an await for the caller to wait on.
    /// </summary>
    public static void StoreThing(SqlThingData td) { StoreThingAw(Await.AsyncAw, td); }

    [AlternateSignature]
    public static extern void StoreThingAw(Await awp, ThingStore thingOpt);

    /// <summary>
    /// Stamps the record, then inserts it under the master user once the session lock is free; the
    /// await's result ends up as the boolean success flag, not the stored content.
    /// </summary>
    public static void StoreThingAw(Await awp, SqlThingData td) {
      // A plain ThingStore object is copied onto a new record.
      if (!(td is SqlThingData)) { td = (SqlThingData)jQuery.Extend(new SqlThingData(), td); }

      td.utc_modified = Date.Now.GetTime();
      // td.thing must be set, because its runtime type name is recorded as isa.
      td.isa = td.thing.GetType().FullName;
      // Removes a null also field so that it is not serialized into the request.
      if (td.also == null) Type.DeleteField(td, SqlThingData.AlsoField);

      // Exposes the stamped record on the caller's await under ThingKey.
      awp[ThingKey] = td;



      // Captured before the step that deletes the field, so the Always step can put it back.
      var more = td.more;
      new Await()
        .AddAw(BrowserUser.WaitSessionLockAw)
        .AddDl((aw) => {
          Type.DeleteField(td, SqlThingData.MoreField); // don't store referenced objects

          RawTransactAw(aw, new Dictionary("userId", Snsb.MasterId, "secret", td.secret), "insert", td);
        })
        .AddDx((aw) => {
          // Replaces the transaction's content with the boolean that RawTransactAw stored as
          // AjaxResult.
          aw.Result = aw.AjaxResult;
        })
        // Restored once the transaction has sent the record, and only when it was set, so the
        // caller's record keeps its references.
        .Always((aw) => { if (more != null) td.more = more; })
        .Commit(awp);
    }





    [AlternateSignature]
    public static extern void RetrieveTopicsAw(Await awp, string topic);
    [AlternateSignature]
    public static extern void RetrieveTopicsAw(Await awp, string topic, string userId);


    /// <summary>
    /// Shared by RetrieveTopicsAw, RetrieveThingsAw and SearchThingsAw; while it is true, any of
    /// them re-queues itself through Snsb.Defer instead of starting a second request.
    /// </summary>
    static bool _isLoading = false;
    /// <summary>
    /// Fetches every record stored under a topic for the given user, with secret forwarded so
    /// RawTransactAw can divert secret requests for non-Px users.
    /// </summary>
    public static void RetrieveTopicsAw(Await awp, string topic, string userId, bool secret) {
      if (_isLoading) { Snsb.Defer(() => { RetrieveTopicsAw(awp, topic, userId, secret); }, 13); return; }

      _isLoading = true;



      new Await()
        .AddAw(BrowserUser.WaitSessionLockAw)
        .AddDl((aw) => {
          var dict = new Dictionary("topic", topic, "userId", userId, "secret", secret);

          RawTransactAw(aw, dict, "selectByTopic");
        })
        .AddDx((aw) => {
          if (aw.Result != null) {
            var ix = 0; var objs = (List<SqlThingData>)aw.Result;
            // Replaces each plain JSON entry in place with a SqlThingData copy made by
            // jQuery.Extend, so the caller gets records of the expected type in the same list.
            foreach (SqlThingData td in objs) { objs[ix++] = (SqlThingData)jQuery.Extend(new SqlThingData(), td); }
            aw.Result = objs;
          }

          // Cleared here and again in Always, so the flag is also released when this step does not
          // run.
          _isLoading = false;
        })
        .Always((ignore) => _isLoading = false)
        .Commit(awp);


    }








    [AlternateSignature]
    public static extern void RetrieveThingsAw(Await awp, string id);
    /// <summary>
    /// Fetches a single record when id is given; otherwise fetches all records of userId.
    /// </summary>
    public static void RetrieveThingsAw(Await awp, string id, string userId) {
      if (_isLoading) { Snsb.Defer(() => { RetrieveThingsAw(awp, id, userId); }, 13); return; }
      _isLoading = true;



      new Await()
        .AddAw(BrowserUser.WaitSessionLockAw)
        .AddDl((aw) => {
          var dict = new Dictionary("id", id, "userId", userId, "is", 0); // PHP does not query enums well

          // With both id and userId null, no transaction is sent and the result is empty.
          if (id != null) { // fetch 1 object
            RawTransactAw(aw, dict, "selectById");
          } else if (userId != null) { // list of objects
            RawTransactAw(aw, dict, "selectByUser");
          } else aw.Done(DefaultResult["content"]); // nothing
        })
        .AddDx((aw) => {
          if (aw.Result != null) {
            var ix = 0; var objs = (List<SqlThingData>)aw.Result;
            // Same in-place conversion of the returned entries to SqlThingData as in
            // RetrieveTopicsAw.
            foreach (SqlThingData td in objs) { objs[ix++] = (SqlThingData)jQuery.Extend(new SqlThingData(), td); }
            aw.Result = objs;
          }
        })
        .Always((aw) => {
          _isLoading = false;
        })
        .Commit(awp);
    }



    /// <summary>
    /// Searches the master user's records; unlike the retrieve methods, there is no step that
    /// converts the returned entries to SqlThingData.
    /// </summary>
    public static void SearchThingsAw(Await awp, string search) {
      if (_isLoading) { Snsb.Defer(() => { SearchThingsAw(awp, search); }, 13); return; }

      _isLoading = true;

      new Await()
        .AddAw(BrowserUser.WaitSessionLockAw)
        .AddDl((aw) => {
          var dict = new Dictionary("search", search, "userId", Snsb.MasterId);

          RawTransactAw(aw, dict, "selectBySearch");
        })
        .Always((aw) => {
          _isLoading = false;
        })
        .Commit(awp);
    }











    [AlternateSignature]
    public static extern void RemoveThing(SqlThingData td);
    /// <summary>
    /// Fire-and-forget delete on Await.AsyncAw.
    /// </summary>
    public static void RemoveThing(object tdOrId) { RemoveThingAw(Await.AsyncAw, tdOrId); }
    [AlternateSignature]
    public static extern void RemoveThingAw(Await awp, SqlThingData td);
    /// <summary>
    /// Accepts either a string id or a record, whose id is used; the choice depends on the script
    /// type of the argument.
    /// </summary>
    public static void RemoveThingAw(Await awp, object tdOrId) {
      string id = // regular functions take {id, thing} or just id

          Type.GetScriptType(tdOrId) == "string"
        ? (string)tdOrId
        : ((SqlThingData)tdOrId).id;



      new Await()
        .AddAw(BrowserUser.WaitSessionLockAw)
        .AddDl((aw) => {
          var dict = new Dictionary("id", id, "userId", Snsb.MasterId);

          RawTransactAw(aw, dict, "deleteById");
        })
        .AddDx((aw) => {
          // Reads the success flag from the server reply that RawTransactAw saved under
          // SqlReturnKey; after a failed request that reply is DefaultResult, so the result is
          // false.
          aw.Result = ((Dictionary)aw[SqlReturnKey])["result"];
        })
        .Commit(awp);
    }












    /// <summary>
    /// Server login errors become LoginErr events only once this is true; before that, they
    /// complete the await with empty content.
    /// </summary>
    static bool _loginErrEvReg = false;

    /// <summary>
    /// jQuery On binds one more document handler on each call; the handler receives the
    /// SqlThingsEvObject that RawTransactAw triggers with.
    /// </summary>
    public static void RegisterLoginErrEvent(Action<jQueryEvent, SqlThingsEvObject> fn) {
      _loginErrEvReg = true;

      jQuery.Document.On(LoginErrEw, (jQueryEventHandler)(object)fn);
    }
    [AlternateSignature]
    public static extern void RawTransactAw(Await awp, Dictionary keys, string transact);

    /// <summary>
    /// LoginErr handler that answers "insert" and "selectByTopic" from session storage instead of
    /// the server; the topic comes from the keys or, when absent there, from the record.
    /// </summary>
    public static void RawLocalTransactEw(jQueryEvent e, SqlThingsEvObject eo) {
      var topic = (string)eo.keys["topic"] ?? eo.td.topic;

      if ((string)eo.keys["transact"] == "insert") {
        Storage.SetSession(topic, eo.td, true);

        eo.awp.AjaxResult = eo.db.result = true;

      } else if ((string)eo.keys["transact"] == "selectByTopic") {
        // Session storage holds one record per topic, so it is wrapped in a one-element list to
        // match the server's content shape.
        var localAsList = new List<SqlThingData>((SqlThingData)Storage.GetSession(topic, true));
        eo.awp.Result = eo.db.content = localAsList;
        // True only when the list and its first entry are both non-empty per Snsb.IsEmpty.
        eo.awp.AjaxResult = eo.db.result = !Snsb.IsEmpty(localAsList) && !Snsb.IsEmpty(localAsList[0]);

        // Marks the record so that callers can tell it was served from session storage.
        if (eo.db.result) localAsList[0].fromLocal = true;

      } else {
        Script.Literal("debugger"); // incomplete support
      }

      // Completes the caller's await for every transact, including the unsupported ones.
      eo.awp.Done();
    }



    /// <summary>
    /// Writes transact into the caller's keys dictionary, then either raises LoginErr for a secret
    /// request from a non-Px user or posts the keys to the server.
    /// </summary>
    public static void RawTransactAw(Await awp, Dictionary keys, string transact, object content) {
      keys[ "transact"] = transact;

      if (keys["userId"] == null ||
          (string)keys["userId"] == "null"
      ||  string.IsNullOrEmpty((string)keys["userId"])
      ) Script.Literal("debugger");



      // On this branch no request is sent and the event object carries no redo action, so
      // completing awp is left to the handler.
      if (((bool)keys["secret"]) && !Snsb.IsPxUser) {
        var opt = new SqlThingsEvObject("awp", awp, "db", new Dictionary(), "keys", keys, "td", content);

        jQuery.Document.Trigger(LoginErrEw, new object[] { opt });

      } else new Await()
        .AddAw(BrowserUser.WaitSessionLockAw)
        .AddDl((aw) => {
          // Posts the keys, the debug setting and the serialized content in base64, or an empty
          // string when there is no content.
          jQuery.Ajax(new jQueryAjaxOptions {
            Url = SqlThings.ThingUrl, Type = "POST", DataType = "json", // async  
            Data = Files.Data(new Dictionary(
              "keys", keys,
              "debug", Project.Config.Debug,
              "content64", content != null ? Encoder.Encode64(Serialize(content)) : ""
            )),
            Success =
              delegate(object data, string textStatus, jQueryXmlHttpRequest request) {
                // A null reply is read as DefaultResult, so result is false and content is empty.
                var db = (SqlThingResult)(data ?? DefaultResult);
                aw[SqlReturnKey] = db;
                aw.AjaxResult = db.result;



                if (db.result == false) {
                  if (db.loginError && _loginErrEvReg) {
                    // Closes over keys, transact and content so that a handler can replay the same
                    // request on a new await, for example after logging in.
                    Action<Await> redo = (redoAw) => { // re-invoke this raw transact
                      RawTransactAw(redoAw, keys, transact, content);
                    };
                    var opt = new SqlThingsEvObject("redo", redo, "awp", aw, "db", db, "keys", keys, "td", content);

                    // The await is not completed on this path; the handler must finish it or run
                    // redo.
                    jQuery.Document.Trigger(LoginErrEw, new object[] { opt });
                  } else aw.Done(DefaultResult["content"]); // nothing

                } else aw.Done(db.content);
              },

            Error =
              delegate(jQueryXmlHttpRequest request, string textStatus, Exception error) {
                // A failed request records DefaultResult, logs the status and the error message,
                // and completes with empty content, so callers see the same shape as an
                // unsuccessful reply.
                aw[SqlReturnKey] = DefaultResult;
                Inform.Error("SqlThings.RawTransactAw {0}, {1}", textStatus, error.Message);
                aw.AjaxResult = false;
                aw.Done(DefaultResult["content"]); // nothing
              }
          });
        }).Commit(awp);

    }

    









    /// <summary>
    /// Uses Rx.PublicStringify; this is the text that RawTransactAw base64-encodes as content64.
    /// </summary>
    public static string Serialize(object content) { return Rx.PublicStringify(content); }

    /// <summary>
    /// Returns null for empty input; a string is parsed as JSON and any other value is passed
    /// through, and either is rebuilt by Rx.ReClass; an exception is logged and also yields null.
    /// </summary>
    public static object Deserialize(string content) {
      if (Snsb.IsEmpty(content)) return null;

      try {
        return Rx.ReClass(Type.GetScriptType(content) == "string"
          ? Json.Parse(content)
          : content
        );
      } catch (Exception ex) {
        Script.Literal("debugger");
        Inform.Error("SqlThings.Deserialize {0}", ex);
        return null;
      }
    }





  }
}
