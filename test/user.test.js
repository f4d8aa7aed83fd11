const test = require("node:test");
const assert = require("node:assert");
const { open, run } = require("./helper");

async function watchLogin(page) {
  await page.evaluate(() => {
    window.seen = [];
    $(document).on("PxUserLoggedIn PxUserLoggedOut", (e) => seen.push(e.type));
  });
}

test("signing in through the login panel, then out through the settings", async () => {
  const page = await open();
  try {
    await watchLogin(page);
    await page.evaluate(() => ZendeNex.PxUser.tryLogin((ok) => seen.push(ok)));
    assert.strictEqual(await page.locator(".LoginDiv a.CloseLoginFrame").count(), 1);
    assert.strictEqual(await page.locator("#HiderSurface").count(), 1);
    const frame = page.frameLocator(".LoginIFrame");
    await frame.locator("button").click();
    await frame.locator(".msg").waitFor();
    assert.strictEqual(await page.locator(".LoginDiv").count(), 1);
    await frame.locator("input[name=name]").fill("Ann");
    await frame.locator("button").click();
    await page.waitForFunction(() => seen.length === 2);
    assert.deepStrictEqual(await page.evaluate(() => [seen, ZendeNex.PxUser.isLoggedIn, ZendeNex.Project.config.userName, $(".LoginDiv, #HiderSurface").length]),
      [["PxUserLoggedIn", true], true, "Ann", 0]);
    await page.evaluate(() => ZendeNex.PxUser.tryLogin((ok) => seen.push("again " + ok)));
    await page.evaluate(() => ZendeNex.PxUser.settings());
    await page.frameLocator(".LoginIFrame").locator("button[name=signout]").click();
    await page.waitForFunction(() => seen.length === 4);
    assert.deepStrictEqual(await page.evaluate(() => [seen.slice(2), ZendeNex.PxUser.isLoggedIn]), [["again true", "PxUserLoggedOut"], false]);
  } finally { await page.close(); }
});

test("the logged-in event fires only on a real change; a title goes into the label; Close removes panel and hider", async () => {
  const page = await open();
  try {
    await watchLogin(page);
    await page.evaluate(() => ZendeNex.PxUser.login(null, "Please sign in"));
    assert.strictEqual(await page.locator(".LoginDiv label span").textContent(), "Please sign in");
    await page.evaluate(() => ZendeNex.PxUser.close());
    assert.strictEqual(await page.locator(".LoginDiv, #HiderSurface").count(), 0);
    await page.evaluate(() => ZendeNex.PxUser.settings());
    await page.frameLocator(".LoginIFrame").locator("button[type=button]").click();
    await page.waitForFunction(() => $(".LoginDiv").length === 0);
    await page.waitForTimeout(300);
    assert.deepStrictEqual(await page.evaluate(() => seen), []);
  } finally { await page.close(); }
});

// Saves dict's entries, drops the local copy and loads the clipboard again.
function clipboardRoundTrip(page, entries) {
  return run(page, (done, entries) => {
    const Cb = ZendeNex.Cb;
    Object.assign(Cb.dict, entries);
    new ZendeNex.Await()
      .addAw(Cb.saveAw)
      .addDx(() => Cb.data = null)
      .addAw(Cb.loadAw)
      .addAw(Cb.waitLoadedAw)
      .addDx(() => done(Object.assign({}, Cb.dict, { fromLocal: Cb.wrapperInstance.fromLocal })))
      .commit();
  }, entries);
}

test("a member's clipboard survives Save and Load on the server; Erase then Save stores it empty", async () => {
  const page = await open();
  try {
    await page.evaluate(() => ZendeNex.PxUser.tryLogin());
    const frame = page.frameLocator(".LoginIFrame");
    await frame.locator("input[name=name]").fill("Bob");
    await frame.locator("button").click();
    await page.waitForFunction(() => ZendeNex.PxUser.isLoggedIn);
    await run(page, (done) => new ZendeNex.Await().addAw(ZendeNex.Cb.loadAw).addDx(() => done()).commit());
    assert.deepStrictEqual(await clipboardRoundTrip(page, { color: "red" }), { color: "red", username: "Bob", fromLocal: false });
    await page.evaluate(() => ZendeNex.Cb.erase());
    assert.deepStrictEqual(await clipboardRoundTrip(page, {}), { username: "Bob", fromLocal: false });
  } finally { await page.close(); }
});

test("a visitor's clipboard goes to session storage", async () => {
  const page = await open();
  try {
    assert.deepStrictEqual(await clipboardRoundTrip(page, { color: "blue" }), { color: "blue", username: null, fromLocal: true });
    assert.match(await page.evaluate(() => sessionStorage.getItem("/Belrinia/User/Clipboard")), /blue/);
  } finally { await page.close(); }
});
