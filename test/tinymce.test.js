const test = require("node:test");
const assert = require("node:assert");
const path = require("path");
const { open, run } = require("./helper");

// The code loads TinyMCE from its CDN, which this machine cannot reach: answer it with the npm package.
async function openWithTinyMce(answer = true) {
  const page = await open();
  await page.route("https://tinymce.cachefly.net/4.0/**", (route) => answer
    ? route.fulfill({ path: path.join(__dirname, "../node_modules/tinymce", new URL(route.request().url()).pathname.slice(5)) })
    : route.abort());
  await page.evaluate(() => {
    $("<textarea id='ed1'></textarea><textarea id='ed2'></textarea><textarea id='ed3'></textarea>").appendTo("body");
    ZendeNex.TinyMce.preload();
  });
  return page;
}

function initAw(page, id, options) {
  return run(page, (done, [id, options]) => new ZendeNex.Await()
    .addAw(ZendeNex.TinyMce.initAw, id, options && ZendeNex.TinyMce[options])
    .addDx((a) => done(a.result))
    .commit(), [id, options])
    .then(async (result) => { await page.waitForFunction((id) => ZendeNex.TinyMce.intialized(id), id.slice(1)); return result; });
}

test("InitAw sets editors up, and the editor calls act on them", async () => {
  const page = await openWithTinyMce();
  try {
    assert.strictEqual(await initAw(page, "#ed1", "simpleEdit"), true);
    assert.strictEqual(await initAw(page, "#ed2"), true);
    const r = await page.evaluate(() => {
      const T = ZendeNex.TinyMce, out = {};
      out.ready = [T.getEditor("ed1") != null, T.intialized("ed1"), T.mceContainer("ed1").length, T.mceEditArea("ed1").length];
      T.insert("<em>hi</em>", "ed1");
      out.inserted = [T.mceElements("em", "ed1").text(), T.mceElements("em").length, T.isDirty("ed1")];
      T.clearDirty("ed1");
      T.focus("ed1");
      T.cursorToEnd("ed1");
      out.clean = T.isDirty("ed1");
      T.clear("ed1");
      out.cleared = tinymce.get("ed1").getContent();
      T.close("ed1");
      T.remove("#ed2");
      out.gone = [T.getEditor("ed1"), T.getEditor("ed2")];
      return out;
    });
    assert.deepStrictEqual(r, { ready: [true, true, 1, 1], inserted: ["hi", 1, true], clean: false, cleared: "", gone: [null, null] });
  } finally { await page.close(); }
});

test("with ListEdit the forcelist plugin keeps the content one list", async () => {
  const page = await openWithTinyMce();
  try {
    assert.strictEqual(await initAw(page, "#ed3", "listEdit"), true);
    const r = await page.evaluate(() => {
      const ed = tinymce.get("ed3");
      ed.setContent("plain");
      const wrapped = ed.getContent();
      ed.setContent("<ol><li>one</li><li></li></ol>");
      const stripped = ed.getContent();
      const enter = ed.fire("keydown", { keyCode: 13 });
      ed.setContent("<ol><li></li></ol>");
      return [wrapped, stripped, enter.isDefaultPrevented(), ed.getContent()];
    });
    assert.deepStrictEqual(r, ["<ol>\n<li>plain</li>\n</ol>", "<ol>\n<li>one</li>\n</ol>", true, ""]);
  } finally { await page.close(); }
});

test("when TinyMCE cannot load, InitAw says so, logs the error and aborts its chain", async () => {
  const page = await openWithTinyMce(false);
  try {
    // Preload's own chain stops with an error here too, so this waits without run's error check.
    const r = await page.evaluate(() => new Promise((done) => new ZendeNex.Await()
      .addAw(ZendeNex.TinyMce.initAw, "#ed1")
      .addDx(() => done("went on"))
      .always(() => done($(".PopOk p").text()))
      .commit()));
    assert.match(r, /not able to load TinyMCE console/);
    assert.match(page.errors.join(), /TinyMce.BailoutAw \[1\]/);
    await page.click(".PopOk button");
    assert.strictEqual(await page.locator(".PopOk, #HiderSurface").count(), 0);
  } finally { await page.close(); }
});
