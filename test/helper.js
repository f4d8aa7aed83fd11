// Opens the start page, served by the stand-in server, in Debian's chromium.
const { chromium } = require("playwright-core");
const { start } = require("../stubs/server.js");

async function open() {
  const server = await start(0);
  const browser = await chromium.launch({
    executablePath: process.env.CHROMIUM || "/usr/bin/chromium",
    args: ["--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync"],
  });
  const page = await browser.newPage();
  const errors = [];
  page.on("pageerror", (e) => errors.push(e.message));
  page.on("console", (m) => { if (process.env.DEBUG) console.log(m.text()); if (m.type() === "error") errors.push(m.text()); });
  page.site = `http://127.0.0.1:${server.address().port}`;
  page.errors = errors;
  page.close = async () => { await browser.close(); server.close(); };
  await page.goto(page.site + "/");
  await page.waitForFunction(() => ZendeNex.Cb.data != null);
  return page;
}

// Runs fn(done) in the page and resolves with what it hands to done, or fails after 20 s.
function run(page, fn, arg) {
  return page.evaluate(([src, arg]) => new Promise((done, fail) => {
    window.addEventListener("error", (e) => fail(e.message));
    setTimeout(() => fail("timed out"), 20000);
    eval("(" + src + ")")(done, arg);
  }), [fn.toString(), arg]);
}

module.exports = { open, run };
