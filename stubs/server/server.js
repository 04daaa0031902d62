// Stand-in for the program's server, which commands other machines and is not rebuilt here: the HTTP API that
// src/Backend/APIServices.cs calls, and a socket.io relay, on 127.0.0.1. Users come from users.json, read on each
// request; tokens and devices are kept in memory.
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const { Server } = require('socket.io');

const port = Number(process.env.STUB_SERVER_PORT || 3900);
const accessSeconds = Number(process.env.STUB_ACCESS_SECONDS || 900);
const accessTokens = new Map(); // token -> { userid, exp }
const refreshTokens = new Map(); // token -> userid
const devices = [];

const users = () => JSON.parse(fs.readFileSync(path.join(__dirname, 'users.json'), 'utf8'));
const findUser = (userid) => users().find((u) => String(u.userid) === String(userid));
const part = (value) => Buffer.from(JSON.stringify(value)).toString('base64url');
const token = (userid, exp) =>
  [part({ alg: 'none', typ: 'JWT' }), part({ userid, exp }), crypto.randomBytes(16).toString('base64url')].join('.');
const issueAccess = (userid) => {
  const exp = Math.floor(Date.now() / 1000) + accessSeconds;
  const accessToken = token(userid, exp);
  accessTokens.set(accessToken, { userid, exp });
  return accessToken;
};
const registered = (userid, { fingerprint, uuid }) =>
  devices.some((d) => String(d.userid) === String(userid) && d.fingerprint === fingerprint && d.uuid === uuid);

const routes = {
  'POST /login': ({ email, password }) => {
    if (!email || !password) return [400, { message: 'Email and password are required' }];
    const user = users().find((u) => u.email === email && u.password === password);
    if (!user) return [401, { message: 'Invalid email or password' }];
    const refreshToken = token(user.userid);
    refreshTokens.set(refreshToken, user.userid);
    return [200, { accessToken: issueAccess(user.userid), refreshToken }];
  },
  'POST /api/device/register': (device) => {
    const user = findUser(device.userid);
    if (!user) return [404, { message: 'User not found' }];
    if (user.blocked) return [403, { message: 'User is blocked' }];
    if (registered(user.userid, device)) return [304];
    devices.push(device);
    return [201, { message: 'Device registered' }];
  },
  'GET /api/device/check-login': (body, bearer) =>
    refreshTokens.has(bearer) ? [202, { message: 'Signed in' }] : [401, { message: 'Unknown token' }],
  'POST /api/device/check-dev': (device, bearer) => {
    const access = accessTokens.get(bearer);
    if (!access || access.exp * 1000 <= Date.now()) return [401, { message: 'Token expired' }];
    if (findUser(access.userid)?.blocked) return [403, { message: 'User is blocked' }];
    if (!registered(access.userid, device)) return [404, { message: 'Device not registered' }];
    return [204];
  },
  'GET /renew/access': (body, bearer) => {
    if (!refreshTokens.has(bearer)) return [401, { message: 'Unknown token' }];
    const userid = refreshTokens.get(bearer);
    if (findUser(userid)?.blocked) return [403, { message: 'User is blocked' }];
    return [200, { accessToken: issueAccess(userid) }];
  },
  'POST /device/logout': ({ userid }, bearer) => {
    if (!refreshTokens.has(bearer) || String(refreshTokens.get(bearer)) !== String(userid)) {
      return [401, { message: 'Unknown token' }];
    }
    for (const tokens of [accessTokens, refreshTokens]) {
      for (const [key, value] of tokens) if (String(value.userid ?? value) === String(userid)) tokens.delete(key);
    }
    return [200, { message: 'Signed out' }];
  },
};

const server = http.createServer((req, res) => {
  let text = '';
  req.on('data', (chunk) => (text += chunk));
  req.on('end', () => {
    const route = routes[`${req.method} ${req.url}`];
    let status = 404;
    let body = { message: 'Not found' };
    try {
      const bearer = (req.headers.authorization || '').replace(/^Bearer /, '');
      if (route) [status, body] = route(text ? JSON.parse(text) : {}, bearer);
    } catch (err) {
      [status, body] = [400, { message: err.message }];
    }
    console.log(req.method, req.url, status);
    res.writeHead(status, { 'Content-Type': 'application/json' });
    res.end(body === undefined ? '' : JSON.stringify(body));
  });
});

// Every event a client emits goes on to every other client, as between the device and whoever is connected to it.
new Server(server).on('connection', (socket) => {
  socket.onAny((event, ...args) => socket.broadcast.emit(event, ...args));
});

server.listen(port, '127.0.0.1', () => console.log(`stand-in server on http://127.0.0.1:${port}`));
