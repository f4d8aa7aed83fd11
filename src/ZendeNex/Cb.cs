/*
 * Keeps one clipboard record per user under a fixed topic. LoadAw waits for the session lock and
 * retrieves the topic for the master id. It then caches the wrapper, its typed payload and a
 * dictionary view of that same payload. SaveAw resets topic, payload and the secret flag on the
 * wrapper before storing it, and Erase swaps in an empty payload. Both dereference
 * WrapperInstance, so a load must come first.
 */
using System.Collections.Generic;
using System.Html;

namespace ZendeNex {
	public static class Cb {
		public const string Topic = "/Belrinia/User/Clipboard";

		public static SqlThingData WrapperInstance;

		public static SqlThingsClipboard Data;
		public static Dictionary<string, object> Dict;

		public static void Load() {
			LoadAw(Await.AsyncAw);
		}

		public static void LoadAw(Await awp) {
			new Await()
			.AddAw(BrowserUser.WaitSessionLockAw)
			.AddAw(SqlThings.RetrieveTopicsAw, Topic, Snsb.MasterId)
			.AddDx(delegate(Await aw) {
				WrapperInstance = SqlThings.ResultWrapper(aw.Result);
				Data = (SqlThingsClipboard)SqlThings.FromResult(aw.Result, typeof(SqlThingsClipboard));
				// Dict and Data are one object, so entries written through Dict, such as username,
				// are part of Data when it is saved.
				Dict = (Dictionary<string, object>)(object)Data;
				WrapperInstance.thing = Data;
				Dict["username"] = Project.Config.UserName;
			})
			.Commit(awp);
		}

		public static void Save() {
			SaveAw(Await.AsyncAw);
		}

		public static void SaveAw(Await awp) {
			WrapperInstance.topic = Topic;
			WrapperInstance.thing = Data;
			WrapperInstance.secret = true;
			new Await()
			.AddDl(delegate(Await aw) {
				SqlThings.StoreThingAw(aw, WrapperInstance);
			})
			.Commit(awp);
		}

		public static void Erase() {
			Data = new SqlThingsClipboard();
			Dict = (Dictionary<string, object>)(object)Data;
			WrapperInstance.thing = Data;
		}

		public static void WaitLoadedAw(Await awp) {
			// Completes the Await once Data is non-null, with 20000 passed to WaitOn as its limit.
			Snsb.WaitOn(ic => awp.Done(ic), () => { return Data != null; }, 20000);
		}
	}
}
