const test = require("node:test");
const assert = require("node:assert");
const { open, run } = require("./helper");

test("Surface's counted hider swallows mouse events; HiderAw goes on", async () => {
  const page = await open();
  try {
    const r = await run(page, (done) => {
      const out = {};
      let clicks = 0;
      $(document).on("click", () => clicks++);
      Surface.hider(true);
      Surface.hider(true);
      Surface.hider(false);
      const h = $("#HiderSurface");
      out.after1Off = [h.length, h.css("opacity"), h.css("background-color")];
      h.click();
      out.clicks = clicks;
      Surface.hider(false);
      out.after2Off = $("#HiderSurface").length;
      Surface.hider(true, 0.5, "white");
      out.given = [$("#HiderSurface").css("opacity"), $("#HiderSurface").css("background-color")];
      Surface.hider(false);
      Surface.hider(false);
      Surface.hider(true);
      Surface.hider(true);
      out.afterStrayOff = document.querySelectorAll("#HiderSurface").length;
      Surface.hider(false);
      Surface.hider(false);
      new ZendeNex.Await().addDl((a) => Surface.hiderAw(a, true)).addDx(() => {
        out.aw = $("#HiderSurface").length;
        Surface.hider(false);
        done(out);
      }).commit();
    });
    assert.deepStrictEqual(r, { after1Off: [1, "0.75", "rgb(0, 0, 0)"], clicks: 0, after2Off: 0, given: ["0.5", "rgb(255, 255, 255)"], afterStrayOff: 1, aw: 1 });
  } finally { await page.close(); }
});

test("the spinner nests, answers the Spinner event, shows a message, and SpinWaitOn runs fn after it", async () => {
  const page = await open();
  try {
    const r = await run(page, (done) => {
      const out = {}, count = () => $("#HiderSpinner").length + "/" + $("#HiderSurface").length;
      Surface.spinnerOn();
      Surface.spinnerOn();
      Surface.spinnerMsg("Loading");
      out.msg = $("#HiderSpinner p").text();
      Surface.spinnerOff();
      out.nested = count();
      Surface.spinnerOff();
      out.off = count();
      $(document).trigger("Spinner");
      out.eventOn = count();
      $(document).trigger("Spinner", false);
      out.eventOff = count();
      Surface.hider(true);
      $(document).trigger("Spinner", false);
      out.strayOff = count();
      Surface.hider(false);
      let ready = false;
      Surface.spinWaitOn(() => { out.wait = count(); done(out); }, () => ready);
      out.waiting = count();
      setTimeout(() => ready = true, 100);
    });
    assert.deepStrictEqual(r, { msg: "Loading", nested: "1/1", off: "0/0", eventOn: "1/1", eventOff: "0/0", strayOff: "0/1", waiting: "1/1", wait: "0/0" });
  } finally { await page.close(); }
});

test("the glass catches a mousedown once, is rebuilt on resize, GlassOff(true) skips its handler, ReSurface resizes", async () => {
  const page = await open();
  try {
    await page.setViewportSize({ width: 800, height: 600 });
    await page.evaluate(() => { window.hits = 0; Surface.glass(() => hits++); });
    await page.setViewportSize({ width: 700, height: 500 });
    await page.waitForFunction(() => $(".VirtualGlass").width() === 700);
    await page.mouse.click(10, 10);
    assert.deepStrictEqual(await page.evaluate(() => [hits, $(".VirtualGlass").length]), [1, 0]);
    await page.evaluate(() => { Surface.glass(() => hits++); Surface.glassOff(true); });
    assert.deepStrictEqual(await page.evaluate(() => [hits, $(".VirtualGlass").length]), [1, 0]);
    await page.evaluate(() => Surface.glass());
    await page.mouse.click(10, 10);
    assert.strictEqual(await page.evaluate(() => $(".VirtualGlass").length), 1);
    const sizes = await page.evaluate(() => {
      Surface.hider(true);
      $("<div style='width:1500px;height:1200px'></div>").appendTo("body");
      Surface.reSurface();
      const doc = $(document).width() + "x" + $(document).height();
      return $("#HiderSurface, .VirtualGlass").map((i, el) => $(el).width() + "x" + $(el).height() === doc && doc).get();
    });
    assert.deepStrictEqual(sizes, ["1508x1216", "1508x1216"]);
  } finally { await page.close(); }
});

test("ToolTips shows the title as a tip that follows the mouse and gives it back", async () => {
  const page = await open();
  try {
    await page.evaluate(() => { $("<button id='b' title='Save it' style='margin:50px'>b</button>").appendTo("body"); ZendeNex.ToolTips.addTo($("#b")); });
    await page.hover("#b");
    await page.mouse.move(70, 60);
    assert.deepStrictEqual(await page.evaluate(() => [$(".tooltip").html(), $("#b").attr("title"), $(".tooltip").css("left")]), ["Save it", undefined, "95px"]);
    await page.mouse.move(400, 400);
    assert.deepStrictEqual(await page.evaluate(() => [$(".tooltip").length, $("#b").attr("title")]), [0, "Save it"]);
    await page.hover("#b");
    await page.evaluate(() => ZendeNex.ToolTips.clearTips());
    assert.deepStrictEqual(await page.evaluate(() => [$(".tooltip").length, $("#b").attr("title")]), [0, "Save it"]);
  } finally { await page.close(); }
});

test("Text selects ranges, reads the selection, fits a font and measures ems", async () => {
  const page = await open();
  try {
    const r = await page.evaluate(() => {
      const T = ZendeNex.Text, input = $("<input value='hello world'>").appendTo("body");
      T.selectRange(input, 2, 5);
      const sel = T.getSelectedText();
      T.selectRange(input, 6);
      const rest = [input[0].selectionStart, input[0].selectionEnd];
      const box = $("<div style='width:100px;height:20px;font-size:30px'>a text far too long to fit</div>").appendTo("body");
      const fit = T.fitPx(box, 1.2);
      const div = $("<div style='width:320px;height:160px'></div>").appendTo("body");
      T.pxToEm(div);
      return { sel, rest, fit: fit["font-size"] < 30 && fit["font-size"] >= 8, back: box.parent().is("body"), em: T.pxPerEm(), size: div[0].style.width + " " + div[0].style.height };
    });
    assert.deepStrictEqual(r, { sel: "llo", rest: [6, 11], fit: true, back: true, em: 16, size: "20em 10em" });
  } finally { await page.close(); }
});

test("Tables.AsTable builds a header and rows, skips opt.skip's keys, and an empty list gives an empty table", async () => {
  const page = await open();
  try {
    const r = await page.evaluate(() => {
      const list = [{ a: 1, b: "x", c: null }, { a: 2, b: "y", c: 3 }];
      return [ZendeNex.Tables.asTable(list).html(), ZendeNex.Tables.asTable(list, { skip: ["b"] }).html(), ZendeNex.Tables.asTable([]).html()];
    });
    assert.deepStrictEqual(r, [
      "<tbody><tr><th>a</th><th>b</th><th>c</th></tr><tr><td>1</td><td>x</td><td></td></tr><tr><td>2</td><td>y</td><td>3</td></tr></tbody>",
      "<tbody><tr><th>a</th><th>c</th></tr><tr><td>1</td><td></td></tr><tr><td>2</td><td>3</td></tr></tbody>",
      ""]);
  } finally { await page.close(); }
});
