const test = require("node:test");
const assert = require("node:assert");
const { open, run } = require("./helper");

test("SytenexSite.Ready runs fn only once testReady holds; SytenexTestReady waits for window.FB; ReadyAw goes on", async () => {
  const page = await open();
  try {
    const r = await run(page, (done) => {
      const site = DrateVan.SytenexSite, out = { before: site.sytenexTestReady() };
      site._ready = false; // as before the start page's first Ready
      site.ready(() => {
        out.ranWithFb = !!window.FB;
        new ZendeNex.Await().addAw(site.readyAw).addDx(() => done(out)).commit();
      }, site.sytenexTestReady);
      setTimeout(() => window.FB = {}, 300);
    });
    assert.deepStrictEqual(r, { before: false, ranWithFb: true });
  } finally { await page.close(); }
});
