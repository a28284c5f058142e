// Stand-in for the game server of the shared world (socket.io 2.x + HTTP files); not the real server.
// Usage: node server.js [port] (or env PORT; 0 = a free port). APP_VERSION overrides seed.json's client version.
// Prints "listening on <port>", then "recv <cmd> <json>" / "send <cmd> to <uid|socket id> <json>" / "http <method> <path> <status>".
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const zlib = require('zlib');
const crypto = require('crypto');

const seed = JSON.parse(fs.readFileSync(path.join(__dirname, 'seed.json'), 'utf8'));
const version = process.env.APP_VERSION || seed.version;
const started = new Date();
const T = started.toISOString(); // date of every file and image: they are built at start
const GUEST_MIN = 1000000, GUEST_MAX = 1999999; // UserManager's guest range
const TF0 = { x: 0, y: 0, z: 0, rx: 0, ry: 0, rz: 0, sx: 1, sy: 1, sz: 1 };
let base = ''; // http://127.0.0.1:<port>, set once listening
const files = new Map(); // url path -> { type, body }
const log = (line) => console.log(line);

// ---- CRC32, zip with one entry, a blank PNG ----
const crcTable = Array.from({ length: 256 }, (_, n) => {
    let c = n;
    for (let k = 0; k < 8; k++) c = c & 1 ? 0xEDB88320 ^ (c >>> 1) : c >>> 1;
    return c >>> 0;
});
function crc32(buf) {
    let c = 0xFFFFFFFF;
    for (const b of buf) c = crcTable[(c ^ b) & 0xFF] ^ (c >>> 8);
    return (c ^ 0xFFFFFFFF) >>> 0;
}
function le(fields) { // [[bytes, value], ...] little endian
    const buf = Buffer.alloc(fields.reduce((n, f) => n + f[0], 0));
    let o = 0;
    for (const [n, v] of fields) { n === 2 ? buf.writeUInt16LE(v, o) : buf.writeUInt32LE(v, o); o += n; }
    return buf;
}
function zip(name, data) {
    const raw = zlib.deflateRawSync(data), crc = crc32(data), n = Buffer.from(name), d = started;
    const time = (d.getHours() << 11) | (d.getMinutes() << 5) | (d.getSeconds() >> 1);
    const date = ((d.getFullYear() - 1980) << 9) | ((d.getMonth() + 1) << 5) | d.getDate();
    const common = [[2, 0], [2, 8], [2, time], [2, date], [4, crc], [4, raw.length], [4, data.length], [2, n.length], [2, 0]];
    const local = Buffer.concat([le([[4, 0x04034b50], [2, 20], ...common]), n, raw]);
    const central = Buffer.concat([le([[4, 0x02014b50], [2, 20], [2, 20], ...common, [2, 0], [2, 0], [2, 0], [4, 0], [4, 0]]), n]);
    const end = le([[4, 0x06054b50], [2, 0], [2, 0], [2, 1], [2, 1], [4, central.length], [4, local.length], [2, 0]]);
    return Buffer.concat([local, central, end]);
}
function pngChunk(type, data) {
    const td = Buffer.concat([Buffer.from(type), data]), len = Buffer.alloc(4), crc = Buffer.alloc(4);
    len.writeUInt32BE(data.length);
    crc.writeUInt32BE(crc32(td));
    return Buffer.concat([len, td, crc]);
}
const png = Buffer.concat([Buffer.from([137, 80, 78, 71, 13, 10, 26, 10]),
    pngChunk('IHDR', Buffer.from([0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0])), // 1x1 RGBA
    pngChunk('IDAT', zlib.deflateSync(Buffer.from([0, 255, 255, 255, 255]))), pngChunk('IEND', Buffer.alloc(0))]);
const video = Buffer.from('000000186674797069736f6d0000020069736f6d6d703431', 'hex'); // an mp4 "ftyp" box only
const page = (title) => Buffer.from(`<!doctype html><html><head><title>${title}</title></head><body>${title}</body></html>\n`);

// ---- state (memory only) ----
const users = new Map(seed.users.map((u) => [u.uid, { ...u }]));
const avatars = new Map(seed.avatars.map((a) => [a.aid, a]));
const worlds = new Map(seed.worlds.map((w) => [w.wid, w]));
const items = new Map(seed.items.map((i) => [i.iid, i]));
const worldItems = new Map(); // wid -> Map(wiid -> placed item)
const messages = new Map(); // wid -> [message], oldest first
const saved = new Map(); // "uid/wid" -> transform saved by 207-209
const favorites = new Map(); // "uid/wid" -> [favorite]
const stamps = new Map(); // uid -> Map(to_uid -> { authed, c_time })
const kv = new Map(); // "kind/scope" -> [entry]
let nextWiid = 1;

const get = (map, key, make) => { if (!map.has(key)) map.set(key, make()); return map.get(key); };
const url = (p) => (p && p.startsWith('/') ? base + p : p || '');
const each = (v) => ({ win: v, mac: v, android: v, ios: v });
const now = (d = new Date()) => new Date(d - d.getTimezoneOffset() * 60000).toISOString().slice(0, 19).replace('T', ' ');
const token = () => crypto.randomBytes(8).toString('hex');
const worldZip = (w) => `/world/${w.wid}/mac/${w.scene}.zip`;
const avatarZip = (a) => `/avatar/${a.aid}/mac/${a.model}.zip`;
const icon = (u) => url(`/img/icon_${u.uid}.png`);
const chroma = (u) => (u.chr_avatar ? { ...u.chr_avatar, url: url(u.chr_avatar.url) } : null);
const avatarOf = (u) => avatars.get(u.aid) || avatars.get(seed.avatars[0].aid);

function itemRow(i) {
    return { iid: i.iid, fid: String(i.iid), file_name: i.file_name, file_len: itemBody(i).length, file_time: T,
        thumb: url(`/img/item_${i.iid}.png`), link: url(i.link), item_type: i.item_type, url: url(`/items/${i.iid}/${i.file_name}`) };
}
function itemBody(i) {
    const ext = path.extname(i.file_name);
    return ext === '.png' ? png : ext === '.mp4' ? video : Buffer.from(i.text || '');
}
function placeItem(wid, r) {
    const wi = { wiid: nextWiid++, iid: r.iid };
    for (const k of ['x', 'y', 'z', 'rx', 'ry', 'rz']) wi[k] = Number(r[k]) || 0;
    get(worldItems, wid, () => new Map()).set(wi.wiid, wi);
    return wi;
}
const worldItemRow = (wi) => ({ ...itemRow(items.get(wi.iid)), ...wi });
for (const [wid, list] of Object.entries(seed.worldItems || {})) list.forEach((r) => placeItem(Number(wid), r));

function worldUser(s, wid = s.wid) { // WorldUser / WorldInOutStatusModel
    const u = users.get(s.uid), a = avatarOf(u);
    return { uid: u.uid, user_name: u.name, icon: icon(u), icon_time: T, aid: a.aid, waid: a.aid,
        avatar_file: each(url(avatarZip(a))), avatar_time: each(T), chr_avatar: chroma(u), ...s.tf, is_exist: s.wid === wid };
}

// ---- sockets ----
const sockets = () => Object.values(io.sockets.connected);
const inWorld = (wid) => sockets().filter((o) => o.uid && o.wid === wid);
const ofUser = (uid) => sockets().filter((o) => o.uid === uid);
function send(s, cmd, data) {
    s.emit(cmd, data);
    log(`send ${cmd} to ${s.uid || s.id} ${JSON.stringify(data)}`);
}
function toWorld(wid, cmd, data, except) {
    inWorld(wid).filter((o) => o !== except).forEach((o) => send(o, cmd, data));
}
const info = (s, msg) => send(s, '999', { type: 1, msg, token: s.token, uid: s.uid });
function leaveWorld(s) {
    const wid = s.wid;
    if (wid < 0) return;
    s.wid = -1;
    toWorld(wid, '103', { ...worldUser(s, wid), platform: s.platform });
}
function login(s, u, type) {
    leaveWorld(s);
    s.uid = u.uid;
    s.token = token();
    send(s, '101', { type, uid: u.uid, token: s.token, user_name: u.name, icon: icon(u), version: parseInt(version, 10) || 0, msg: 'login ok' });
}

// key-values: each kind in its own scope; rows are List<X>[] in the client, so one inner list
function kvRows(kind, scope, r) {
    const match = (e) => (!r.key1 || e.key1 === r.key1) && (!r.key2 || e.key2 === r.key2) && (!r.key3 || e.key3 === r.key3);
    return [get(kv, `${kind}/${scope}`, () => []).filter(match)];
}
function kvSave(kind, scope, r, extra = {}) {
    const list = get(kv, `${kind}/${scope}`, () => []);
    const e = { ...extra, key1: r.key1 || '', key2: r.key2 || '', ...(kind === 'global' ? { key3: r.key3 || '' } : {}), value: r.value };
    const i = list.findIndex((o) => o.key1 === e.key1 && o.key2 === e.key2 && o.key3 === e.key3);
    i < 0 ? list.push(e) : (list[i] = e);
}
function kvDelete(kind, scope, r) {
    const [gone] = kvRows(kind, scope, r);
    kv.set(`${kind}/${scope}`, get(kv, `${kind}/${scope}`, () => []).filter((e) => !gone.includes(e)));
}
const ack = (r, msg) => ({ type: 0, msg, q: r.q || 0 });
const favKey = (s, r) => `${s.uid}/${r.wid}`;
const others = (s, r) => (r.except_me === false ? null : s); // except_me true (or absent): not to the sender

const H = {
    1: (s, r) => {
        const u = [...users.values()].find((o) => !o.guest && o.mail === r.mail && o.password === r.pwd);
        if (!u) return send(s, '998', { type: 1, msg: 'Wrong mail address or password.', token: '', uid: 0 });
        s.platform = r.platform || 0;
        login(s, u, 'member');
    },
    4: (s, r) => {
        let uid = parseInt(r.uid, 10);
        if (!(uid >= GUEST_MIN && uid <= GUEST_MAX)) {
            do uid = crypto.randomInt(GUEST_MIN, GUEST_MAX + 1); while (users.has(uid));
        }
        const u = get(users, uid, () => ({ uid, guest: true, company: '', aid: seed.avatars[0].aid, profile: {} }));
        u.name = r.user_name || u.name || `Guest${uid}`;
        s.platform = r.platform || 0;
        login(s, u, 'guest');
    },
    5: (s) => send(s, '105', { pf1_ver: each(version) }),
    11: (s) => send(s, '111', { rows: [...users.values()].map((u) => ({ uid: u.uid, user_name: u.name, icon: icon(u), icon_time: T, chromaKey: chroma(u) })) }),
    12: (s) => send(s, '112', { rows: [...worlds.values()].map((w) => ({ wid: w.wid, world_name: w.name, world_file: each(url(worldZip(w))),
        world_time: each(T), world_len: each(files.get(worldZip(w)).body.length), world_thumb: url(`/img/world_${w.wid}.png`), world_thumb_time: T })) }),
    13: (s, r) => {
        const seen = new Set();
        send(s, '113', { rows: inWorld(r.wid).filter((o) => !seen.has(o.uid) && seen.add(o.uid)).map((o) => worldUser(o)) });
    },
    14: (s, r) => {
        const list = (messages.get(r.wid) || []).slice().reverse(); // newest first
        const size = r.page_size > 0 ? r.page_size : 100, page = Math.max(1, r.page || 0); // page 0 and 1 are the first page
        send(s, '114', { rows: list.slice((page - 1) * size, page * size), page, total: list.length, uid: s.uid, wid: r.wid });
    },
    15: (s) => {
        const mine = avatarOf(users.get(s.uid)).aid;
        send(s, '115', { rows: [...avatars.values()].map((a) => ({ aid: a.aid, avatar_name: a.name, avatar_file: each(url(avatarZip(a))),
            avatar_time: each(T), thumb: url(`/img/avatar_${a.aid}.png`), thumb_time: T, is_sel: a.aid === mine ? 1 : 0 })) });
    },
    16: (s) => send(s, '116', { rows: [...items.values()].map(itemRow) }),
    17: (s, r) => send(s, '117', { rows: [...(worldItems.get(r.wid) || new Map()).values()].map(worldItemRow) }),
    21: (s, r) => { kvSave('my', s.uid, r); send(s, '122', { rows: kvRows('my', s.uid, r) }); },
    22: (s, r) => send(s, '122', { rows: kvRows('my', s.uid, r) }),
    23: (s, r) => { kvDelete('my', s.uid, r); send(s, '122', { rows: kvRows('my', s.uid, r) }); },
    24: (s, r) => { kvSave('world', r.wid, r); send(s, '125', { rows: kvRows('world', r.wid, r) }); },
    25: (s, r) => send(s, '125', { rows: kvRows('world', r.wid, r) }),
    26: (s, r) => { kvDelete('world', r.wid, r); send(s, '125', { rows: kvRows('world', r.wid, r) }); },
    31: (s, r) => toWorld(r.wid, '131', { data: r.text, uid: s.uid, user_name: users.get(s.uid).name }, others(s, r)),
    32: (s, r) => {
        const m = { msg: r.msg, uid: s.uid, user_name: users.get(s.uid).name, c_time: now() };
        get(messages, r.wid, () => []).push(m);
        toWorld(r.wid, '132', { ...m, wid: r.wid }, r.except_me ? s : null);
    },
    33: (s, r) => toWorld(r.wid, '133', { from_uid: s.uid, text: r.text }, others(s, r)),
    34: (s, r) => {
        const a = avatars.get(r.aid);
        if (!a) return info(s, `unknown avatar ${r.aid}`);
        users.get(s.uid).aid = a.aid;
        toWorld(r.wid, '134', { from_uid: s.uid, aid: a.aid, avatar_file: each(url(avatarZip(a))) }, others(s, r));
    },
    51: (s, r) => {
        const uid = r.cond_uid || s.uid;
        kvSave('user', uid, r, { uid });
        send(s, '151', ack(r, 'saved'));
        send(s, '152', { rows: kvRows('user', uid, r) });
    },
    52: (s, r) => send(s, '152', { rows: kvRows('user', r.cond_uid || s.uid, r) }),
    53: (s, r) => { kvDelete('user', r.cond_uid || s.uid, r); send(s, '153', ack(r, 'deleted')); },
    54: (s, r) => { kvSave('global', 0, r); send(s, '154', ack(r, 'saved')); },
    55: (s, r) => send(s, '155', { rows: kvRows('global', 0, r) }),
    56: (s, r) => { kvDelete('global', 0, r); send(s, '156', ack(r, 'deleted')); },
    57: (s, r) => {
        if (!items.has(r.iid)) return send(s, '157', { type: 1, msg: `unknown item ${r.iid}`, q: r.q || 0 });
        const wi = placeItem(r.wid, r);
        send(s, '157', { ...ack({ q: wi.wiid }, 'saved'), wid: r.wid, ...worldItemRow(wi) }); // q: the new wiid
    },
    58: (s, r) => {
        const wi = (worldItems.get(r.wid) || new Map()).get(r.wiid);
        if (!wi) return send(s, '158', { type: 1, msg: `unknown world item ${r.wiid}`, q: r.q || 0 });
        for (const k of ['x', 'y', 'z', 'rx', 'ry', 'rz']) wi[k] = Number(r[k]) || 0;
        send(s, '158', { ...ack({ q: wi.wiid }, 'moved'), wid: r.wid, ...worldItemRow(wi) });
    },
    59: (s, r) => {
        if (!(worldItems.get(r.wid) || new Map()).delete(r.wiid)) return send(s, '159', { type: 1, msg: `unknown world item ${r.wiid}`, q: r.q || 0 });
        send(s, '159', { ...ack({ q: r.wiid }, 'deleted'), wid: r.wid, wiid: r.wiid });
    },
    2: (s, r) => {
        if (!worlds.has(r.wid)) return info(s, `unknown world ${r.wid}`);
        leaveWorld(s);
        s.wid = r.wid;
        s.tf = { ...TF0, ...saved.get(`${s.uid}/${r.wid}`) };
        send(s, '102', { uid: s.uid, wid: r.wid, ...s.tf });
        toWorld(r.wid, '103', { ...worldUser(s), platform: s.platform }, s);
    },
    92: (s, r) => {
        if (s.wid === r.wid) leaveWorld(s); // a late logout of the previous world keeps the new one
        send(s, '192', { uid: s.uid, wid: r.wid });
    },
    250: (s, r) => toWorld(r.wid, '350', { uid: s.uid, cond: r.cond }, r.except_me ? s : null),
    210: (s, r) => {
        const list = get(favorites, favKey(s, r), () => []).filter((f) => f.favorite_name !== r.favorite_name);
        list.push({ favorite_name: r.favorite_name, x: r.x, y: r.y, z: r.z, rx: r.rx, ry: r.ry, rz: r.rz });
        favorites.set(favKey(s, r), list);
        send(s, '311', { rows: list });
    },
    211: (s, r) => send(s, '311', { rows: favorites.get(favKey(s, r)) || [] }),
    212: (s, r) => {
        favorites.set(favKey(s, r), (favorites.get(favKey(s, r)) || []).filter((f) => f.favorite_name !== r.favorite_name));
        send(s, '311', { rows: favorites.get(favKey(s, r)) });
    },
    221: (s, r) => {
        get(stamps, s.uid, () => new Map()).set(r.to_uid, { authed: r.authed || 0, c_time: new Date().toISOString() });
        send(s, '321', { type: 0, msg: 'saved', token: s.token, uid: s.uid, authed: r.authed || 0 });
    },
    222: (s) => send(s, '322', { list: [...(stamps.get(s.uid) || new Map())].filter(([to]) => users.has(to)).map(([to, st]) => ({
        ToUid: to, Authed: st.authed, UserName: users.get(to).name, CoName: users.get(to).company, CTime: st.c_time })) }),
    223: (s, r) => { (stamps.get(s.uid) || new Map()).delete(r.to_uid); H[222](s, r); },
    224: (s, r) => {
        const u = users.get(r.to_uid);
        if (!u) return info(s, `unknown user ${r.to_uid}`);
        const st = (stamps.get(s.uid) || new Map()).get(r.to_uid), p = u.profile || {};
        // names, tel, fax and mobile are int in PutBcDataStatusModel, so they are left out
        send(s, '324', { to_uid: u.uid, authed: st ? st.authed : 0, c_time: st ? st.c_time : T, address: p.address || '',
            career: p.career || '', holidays: p.holidays || '', hp: url(p.hp), services: p.services || '' });
    },
    225: (s, r) => {
        const u = users.get(r.to_uid);
        if (!u) return info(s, `unknown user ${r.to_uid}`);
        const p = u.profile || {}, out = { to_uid: u.uid, user_name: u.name, co_name: u.company || '', icon: icon(u) };
        for (const k of ['pub_name', 'pub_kana', 'co_belongs', 'co_position', 'address', 'tel', 'fax', 'mobile', 'hp', 'career', 'services', 'holidays']) {
            out[k] = k === 'hp' ? url(p.hp) : p[k] || (k === 'pub_name' ? u.name : '');
            out[`sf_${k}`] = 1;
        }
        out.sf_co_name = 1;
        send(s, '325', out);
    },
    230: (s, r) => {
        const callee = ofUser(r.to_uid), link = url(`/webcall/${Math.min(s.uid, r.to_uid)}-${Math.max(s.uid, r.to_uid)}.html`);
        send(s, '330', { available: callee.length ? 1 : 0, to_uid: r.to_uid, url: callee.length ? link : null });
        callee.forEach((o) => send(o, '331', { to_uid: s.uid, url: link, user_name: users.get(s.uid).name }));
    },
    233: (s, r) => ofUser(r.to_uid).forEach((o) => send(o, '333', { from_uid: s.uid })),
};
// transforms: 201-203 set (to the others), 204-206 get, 207-209 save for the next entry
[['x', 'y', 'z'], ['rx', 'ry', 'rz'], ['sx', 'sy', 'sz']].forEach((keys, i) => {
    const pick = (r) => Object.fromEntries(keys.map((k, j) => [k, Number(r['xyz'[j]]) || 0]));
    const xyz = (tf) => ({ x: tf[keys[0]], y: tf[keys[1]], z: tf[keys[2]] });
    H[201 + i] = (s, r) => {
        if (s.wid === r.wid) Object.assign(s.tf, pick(r));
        toWorld(r.wid, String(301 + i), { uid: s.uid, x: r.x, y: r.y, z: r.z }, s);
    };
    H[204 + i] = (s, r) => {
        const o = inWorld(r.wid).find((c) => c.uid === r.cond_uid);
        const tf = o ? o.tf : { ...TF0, ...saved.get(`${r.cond_uid}/${r.wid}`) };
        send(s, String(304 + i), { uid: r.cond_uid, ...xyz(tf) });
    };
    H[207 + i] = (s, r) => Object.assign(get(saved, `${s.uid}/${r.wid}`, () => ({})), pick(r));
});

// ---- HTTP: zips, images, media, pages; socket.io shares the port ----
function serve(req, res) {
    const p = decodeURIComponent(req.url.split('?')[0]);
    let f = files.get(p);
    const it = /^\/items\/(\d+)\//.exec(p), item = it && items.get(Number(it[1]));
    if (!f && /^\/img\/[^/]+\.png$/.test(p)) f = { type: 'image/png', body: png };
    if (!f && /^\/media\/[^/]+\.mp4$/.test(p)) f = { type: 'video/mp4', body: video };
    if (!f && /^\/(web|webcall)\/[^/]+\.html$/.test(p)) f = { type: 'text/html', body: page(p) };
    if (!f && item && p.endsWith(`/${item.file_name}`)) f = { type: 'application/octet-stream', body: itemBody(item) };
    log(`http ${req.method} ${p} ${f ? 200 : 404}`);
    if (!f) { res.writeHead(404, { 'Content-Type': 'text/plain' }); return res.end('not found\n'); }
    res.writeHead(200, { 'Content-Type': f.type, 'Content-Length': f.body.length });
    res.end(req.method === 'HEAD' ? undefined : f.body);
}
function build() {
    const tpl = (name) => JSON.parse(fs.readFileSync(path.join(__dirname, 'bundles', name), 'utf8'));
    const walk = (n, fn) => { delete n._comment; (n.components || []).forEach(fn); (n.children || []).forEach((c) => walk(c, fn)); };
    const put = (p, name, bundle) => files.set(p, { type: 'application/zip', body: zip(name, Buffer.from(JSON.stringify(bundle).split('$BASE').join(base))) });
    for (const w of worlds.values()) {
        const root = tpl('world.json');
        walk(root, (c) => { if (/WorldTeleporter$/.test(c.type)) c.fields = { ...c.fields, nextWorldNo: w.next }; });
        put(worldZip(w), w.scene, { scenes: { [`Assets/Worlds/${w.scene}.unity`]: { roots: [root] } } });
    }
    for (const a of avatars.values()) {
        const node = JSON.parse(JSON.stringify(tpl('avatar.json')).split('$MODEL').join(a.model));
        walk(node, () => {});
        put(avatarZip(a), a.model, { assets: { [a.model]: node } });
    }
}

const server = http.createServer(serve);
const io = require('socket.io')(server, { serveClient: false });
io.on('connection', (s) => {
    s.uid = 0;
    s.wid = -1;
    s.tf = { ...TF0 };
    s.token = token();
    s.use(([cmd, payload], next) => {
        let r = payload;
        try { if (typeof r === 'string') r = JSON.parse(r); } catch (e) { r = { text: payload }; }
        r = r || {};
        log(`recv ${cmd} ${JSON.stringify(r)}`);
        if (!H[cmd]) info(s, `unknown command ${cmd}`);
        else if (!['1', '4', '5'].includes(cmd) && !users.has(s.uid)) info(s, `not logged in: ${cmd}`);
        else {
            try { H[cmd](s, r); } catch (e) { log(`error ${cmd} ${e.stack}`); info(s, `error in ${cmd}: ${e.message}`); }
        }
        next();
    });
    s.on('error', (e) => log(`error ${s.uid || s.id} ${e.message}`)); // e.g. a packet the 2.x parser refuses
    s.on('disconnect', () => { log(`disconnect ${s.uid || s.id}`); if (users.has(s.uid)) leaveWorld(s); });
    send(s, '100', { type: 0, msg: 'connected', token: s.token, uid: 0 });
});
server.listen(Number(process.argv[2] || process.env.PORT || 3000), () => {
    const port = server.address().port;
    base = `http://127.0.0.1:${port}`;
    build();
    log(`listening on ${port}`);
});
