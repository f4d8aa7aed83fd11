const test = require("node:test");
const assert = require("node:assert");
const { open, run } = require("./helper");

// Signs the browser in through the stand-in's login page and reloads the session.
function signIn(page, name) {
  return run(page, (done, name) => {
    fetch("/session/login.php", { method: "POST", body: new URLSearchParams({ name }) })
      .then(() => new ZendeNex.Await().addAw(ZendeNex.BrowserUser.reloadSessionAw).addDx(() => done()).commit());
  }, name);
}

test("a member stores, finds, reads back and removes records on the server; an empty load gives a fresh instance; more is not stored", async () => {
  const page = await open();
  try {
    await signIn(page, "Ann");
    const r = await run(page, (done) => {
      const Z = ZendeNex, out = {};
      const note = new Z.SqlThingsClipboard();
      note.text = "Hello world";
      const td = new Z.SqlThingData().Topic("notes").Thing(note).Secret(true);
      new Z.Await()
        .addDl((a) => SqlThings.storeTopicAw(a, "notes", { text: "second" }, false))
        .addDx((a) => out.storedTopic = a.result)
        .addDl((a) => SqlThings.storeThingAw(a, td))
        .addDx((a) => out.storedThing = a.result)
        .addAw(SqlThings.retrieveTopicsAw, "notes", Z.Snsb.masterId)
        .addDx((a) => {
          out.first = SqlThings.fromResult(a.result, Z.SqlThingsClipboard).text;
          out.list = SqlThings.listFromResult(a.result, Z.SqlThingsClipboard).length;
          const thing = SqlThings.thingAt(a.result, 1);
          out.classed = thing instanceof Z.SqlThingsClipboard && thing.text;
          out.path = SqlThings.resultWrapper(a.result).topicPath;
        })
        .addAw(SqlThings.retrieveThingsAw, td.id)
        .addDx((a) => out.byId = a.result.map((x) => x.id === td.id))
        .addAw(SqlThings.retrieveThingsAw, null, Z.Snsb.masterId)
        .addDx((a) => out.byUser = a.result.length)
        .addAw(SqlThings.retrieveThingsAw, null, null)
        .addDx((a) => out.none = a.result.length)
        .addAw(SqlThings.searchThingsAw, "HELLO")
        .addDx((a) => out.found = a.result.map((x) => x.thing.text))
        .addAw(SqlThings.retrieveTopicsAw, "nothing", Z.Snsb.masterId)
        .addDx((a) => out.fresh = SqlThings.fromResult(a.result, Z.SqlThingsClipboard) instanceof Z.SqlThingsClipboard)
        .addAw(SqlThings.removeThingAw, td)
        .addDx((a) => out.removed = a.result)
        .addAw(SqlThings.removeThingAw, td.id)
        .addDx((a) => out.removedAgain = a.result)
        .addDl((a) => SqlThings.storeThingAw(a, { topic: "plain", thing: { text: "p" } }))
        .addDl((a) => SqlThings.retrieveThingsAw(a, a.TheThing.id))
        .addDx((a) => out.plain = a.result.map((x) => x.thing.text))
        .addDx(() => done(out))
        .commit();
    });
    assert.deepStrictEqual(r, { storedTopic: true, storedThing: true, first: "second", list: 2, classed: "Hello world", path: "/notes",
      byId: [true], byUser: 2, none: 0, found: ["Hello world"], fresh: true, removed: true, removedAgain: false, plain: ["p"] });
    assert.deepStrictEqual(page.errors, []);
    // Once the server has signed the member out, the record goes to the login-error handler,
    // still without the records that its more field references.
    const kept = await run(page, (done) => {
      const Z = ZendeNex, td = new Z.SqlThingData().Topic("linked").Thing({ text: "top" });
      td.more = [new Z.SqlThingData().Thing({ text: "referenced" })];
      fetch("/session/user_settings.php", { method: "POST" }).then(() => new Z.Await()
        .addDl((a) => SqlThings.storeThingAw(a, td))
        .addDx(() => done([sessionStorage.getItem("linked"), td.more.length]))
        .commit());
    });
    assert.deepStrictEqual([kept[0].includes("top"), kept[0].includes("referenced"), kept[1]], [true, false, 1]);
  } finally { await page.close(); }
});

test("a visitor's secret record is kept in session storage", async () => {
  const page = await open();
  try {
    const r = await run(page, (done) => {
      const Z = ZendeNex, out = {};
      const td = new Z.SqlThingData().Topic("diary").Thing({ text: "mine" }).Secret(true);
      new Z.Await()
        .addDl((a) => SqlThings.storeThingAw(a, td))
        .addDx((a) => out.stored = a.result)
        .addAw(SqlThings.retrieveTopicsAw, "diary", Z.Snsb.masterId)
        .addDx((a) => {
          out.text = SqlThings.fromResult(a.result, Z.SqlThingsClipboard).text;
          out.fromLocal = a.result[0].fromLocal;
        })
        .addDx(() => done(out))
        .commit();
    });
    assert.deepStrictEqual(r, { stored: true, text: "mine", fromLocal: true });
    assert.ok(await page.evaluate(() => sessionStorage.getItem("diary").includes("mine")));
  } finally { await page.close(); }
});

test("AlsoIdList takes a list or a dictionary's keys; Deserialize gives null for empty and bad JSON; Isa takes a type or a path", async () => {
  const page = await open();
  try {
    const r = await page.evaluate(() => [SqlThings.alsoIdList(["a", "b"]), SqlThings.alsoIdList({ c: 1 }),
      SqlThings.deserialize(""), SqlThings.deserialize("{bad"), SqlThings.deserialize('{"x":1}').x,
      new ZendeNex.SqlThingData().Isa("/a/b").isa, new ZendeNex.SqlThingData().Isa(ZendeNex.SqlThingsClipboard).isa, new ZendeNex.SqlThingData().Isa(null).isa]);
    assert.deepStrictEqual(r, [["(a)", "(b)"], ["(c)"], null, null, 1, "/a/b", "ZendeNex.SqlThingsClipboard", null]);
    assert.match(page.errors.join(), /SqlThings.Deserialize/);
  } finally { await page.close(); }
});

module.exports = { signIn };
