// Stand-in for the site's PHP server, which is not part of this project: it serves web/ as the
// site, the built script and the npm packages' files, answers sql.things.php under /app with
// records that this process keeps, and the session pages under /session. Sign-in here is a plain
// stand-in: any name is accepted, with no password.
// Usage: node stubs/server.js [port]   (or PORT=...; listens on 127.0.0.1)
"use strict";
const http = require("http");
const fs = require("fs");
const path = require("path");
const crypto = require("crypto");

const root = path.join(__dirname, "..");
const types = { ".html": "text/html", ".js": "application/javascript", ".css": "text/css", ".png": "image/png", ".gif": "image/gif", ".json": "application/json" };
const sessions = new Map(); // sid -> { userId, user }
const records = new Map(); // id -> record

function session(req) {
  const m = /(?:^|;\s*)sid=([^;]+)/.exec(req.headers.cookie || "");
  return (m && sessions.get(m[1])) || { userId: null, user: null };
}

function send(res, status, type, body, headers) {
  res.writeHead(status, Object.assign({ "Content-Type": type, "Cache-Control": "no-store" }, headers));
  res.end(body);
}

function page(title, body) {
  return `<!DOCTYPE html><html><head><meta charset="utf-8"><title>${title}</title></head>` +
    `<body style="color:#fff;background:#000;font-family:sans-serif">${body}</body></html>`;
}

// Calls LoginFn on the window that opened the page, or on the one that frames it.
const loginFnCall = "var w = window.opener && window.opener.LoginFn ? window.opener : window.parent; w.LoginFn();";
const esc = (s) => String(s).replace(/[&<>"']/g, (c) => "&#" + c.charCodeAt(0) + ";");

function loginForm(msg) {
  return page("Sign in", `<form method="post"><p>${msg ? `<b class="msg">${esc(msg)}</b>` : "Sign in"}</p>` +
    `<input name="name" autofocus> <button type="submit">Sign in</button></form>`);
}

// sql.things.php: keys.transact on the records of the session's member.
function sqlThings(req, form) {
  const keys = JSON.parse(form.get("keys") || "{}");
  const member = session(req).userId;
  if (keys.userId != null && keys.userId !== member) return { result: false, loginError: true, msg: "not signed in as " + keys.userId };
  const mine = [...records.values()].filter((r) => member != null && r.userId === member);
  switch (keys.transact) {
    case "insert": {
      const rec = JSON.parse(Buffer.from(form.get("content64") || "", "base64").toString("utf8"));
      rec.userId = member;
      records.set(rec.id, rec);
      return { result: true, content: [rec] };
    }
    case "selectByTopic": return { result: true, content: mine.filter((r) => r.topic === keys.topic) };
    case "selectById": {
      const rec = records.get(keys.id);
      return { result: true, content: rec && (!rec.secret || (member != null && rec.userId === member)) ? [rec] : [] };
    }
    case "selectByUser": return { result: true, content: mine };
    case "selectBySearch": {
      const text = String(keys.search || "").toLowerCase();
      return { result: true, content: mine.filter((r) => (r.topic + " " + JSON.stringify(r.thing)).toLowerCase().includes(text)) };
    }
    case "deleteById": {
      const rec = mine.find((r) => r.id === keys.id);
      return { result: rec ? records.delete(rec.id) : false, content: [] };
    }
  }
  return { result: false, msg: "unknown transact " + keys.transact };
}

function handle(req, res, body) {
  const url = new URL(req.url, "http://127.0.0.1");
  const form = new URLSearchParams(body);
  const p = url.pathname;
  if (p === "/app/sql.things.php") return send(res, 200, types[".json"], JSON.stringify(sqlThings(req, form)));
  if (p === "/session/session.php") return send(res, 200, types[".json"], JSON.stringify(session(req)));
  if (p === "/session/login.php") {
    if (req.method !== "POST") return send(res, 200, types[".html"], loginForm(""));
    const name = (form.get("name") || "").trim();
    if (!name) return send(res, 200, types[".html"], loginForm("Enter a name to sign in."));
    const sid = crypto.randomUUID();
    sessions.set(sid, { userId: "member-" + name.toLowerCase(), user: name });
    return send(res, 200, types[".html"], page("Signed in", `<p>Signed in as ${esc(name)}</p><script>${loginFnCall}</script>`), { "Set-Cookie": `sid=${sid}; Path=/; SameSite=Lax` });
  }
  if (p === "/session/user_settings.php") {
    if (req.method === "POST") return send(res, 200, types[".html"], page("Signed out", `<p>Signed out</p><script>${loginFnCall}</script>`), { "Set-Cookie": "sid=; Path=/; Max-Age=0" });
    const user = session(req).user;
    return send(res, 200, types[".html"], page("Settings", `<p class="member">${user ? esc(user) : "Nobody is signed in"}</p>` +
      `<form method="post"><button type="submit" name="signout" value="1">Sign out</button> ` +
      `<button type="button" onclick="${loginFnCall}">Done</button></form>`));
  }
  // Static files: the site from web/, the built script and the npm packages.
  const base = p.startsWith("/bin/") || p.startsWith("/node_modules/") ? root : path.join(root, "web");
  const file = path.join(base, path.normalize(p === "/" ? "/index.html" : p));
  if (!file.startsWith(base) || !fs.existsSync(file) || !fs.statSync(file).isFile()) return send(res, 404, "text/plain", "not found");
  send(res, 200, types[path.extname(file)] || "application/octet-stream", fs.readFileSync(file));
}

function start(port) {
  const server = http.createServer((req, res) => {
    const chunks = [];
    req.on("data", (c) => chunks.push(c));
    req.on("end", () => handle(req, res, Buffer.concat(chunks).toString("utf8")));
  });
  return new Promise((resolve) => server.listen(port, "127.0.0.1", () => resolve(server)));
}

module.exports = { start };
if (require.main === module) {
  const port = Number(process.argv[2] || process.env.PORT || 8080);
  start(port).then(() => console.log(`ZendeNex site on http://127.0.0.1:${port}/`));
}
