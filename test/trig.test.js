const test = require("node:test");
const assert = require("node:assert");
const { open } = require("./helper");

test("Trig converts degrees and radians, and a point in each quadrant to its angle", async () => {
  const page = await open();
  try {
    const r = await page.evaluate(() => {
      const T = SytenexMath.Trig;
      return [T.toRadians(180), T.toDegrees(Math.PI), T.toAngle(1, 1), T.toAngle(-1, 1), T.toAngle(-1, -1), T.toAngle(1, -1), T.toAngle(0, -1)];
    });
    assert.deepStrictEqual(r.map((x) => Math.round(x * 1e6) / 1e6), [3.141593, 180, 45, 135, 225, 315, 270]);
    assert.deepStrictEqual(page.errors, []);
  } finally { await page.close(); }
});
