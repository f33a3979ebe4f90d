<%@ Page Language="C#" AutoEventWireup="true" Inherits="supervisorvg" %>
<!DOCTYPE html>
<%-- The supervisor page: everything goes through the static page methods of class supervisorvg
     (VisualGroups/supervisorvg.aspx.cs). Login with PBX credentials or the stored token,
     then get_alldata is polled at the returned refreshinmilliseconds. --%>
<html>
<head>
  <meta charset="utf-8" />
  <title>VisualGroups Supervisor</title>
  <style>
    body { font-family: sans-serif; font-size: 14px; }
    table { border-collapse: collapse; margin-bottom: 8px; }
    th, td { border: 1px solid #ccc; padding: 2px 6px; text-align: left; }
    .hidden { display: none; }
    .level2 { color: #c00; } .level1 { color: #c60; }
  </style>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <div id="loginpanel">
    User <input id="username" type="text" /> Password <input id="password" type="password" />
    <input id="loginbutton" type="button" value="Log in" onclick="login()" /> <span id="loginerror"></span>
  </div>
  <div id="main" class="hidden">
    <p><b id="supervisorname"></b> <input type="button" value="Log off" onclick="logoff('')" /> <span id="status"></span></p>
    <h3>Queues</h3><table id="queues"></table>
    <h3>Agents</h3><table id="agents"></table>
    <h3>New warnings</h3><table id="warnings"></table>
    <h3>Agent in queue</h3>
    Queue <select id="mq"></select> Agent <select id="mu"></select>
    <select id="mmode"><option value="0">priority (-1 removes)</option><option value="1">quantity criterion</option><option value="2">time criterion</option></select>
    Value <input id="mvalue" type="number" value="5" /> <input id="mbutton" type="button" value="Set" onclick="change_user_queue()" /> <span id="mresult"></span>
    <h3>Queue setting</h3>
    Queue <select id="sq"></select>
    Setting <select id="sfield"><option value="1">name (text)</option><option value="2">priority</option><option value="5">call strategy</option>
      <option value="7">ring time</option><option value="9">max. waiting time</option><option value="11">wrap-up time</option>
      <option value="16">active (0/1)</option><option value="20">hold music (text)</option></select>
    Number <input id="sint" type="number" value="0" /> Text <input id="sstring" type="text" />
    <select id="announcements" onchange="$('sstring').value = this.value"></select>
    <input type="button" value="Announcements" onclick="load_announcements()" />
    <input id="sbutton" type="button" value="Save" onclick="update_queue()" /> <span id="sresult"></span>
    <h3>Notification centre <input type="button" value="Refresh" onclick="load_notcenter()" /></h3><table id="notcenter"></table>
  </div>
</form>
<script type="text/javascript">
  var su = { id: 0, last: -1, refresh: 5000, timer: null, queues: [] };
  var types = ['', 'waiting', 'agents busy', 'agents available', 'average waiting time', 'service level', 'missed'];
  function $(id) { return document.getElementById(id); }
  function esc(s) { return String(s == null ? '' : s).replace(/[&<>"']/g, function (c) { return '&#' + c.charCodeAt(0) + ';'; }); }
  function log(msg, level) { PageMethods.log_to_file('view: ' + msg, level, function () { }, function () { }); }
  function failed(e) { var m = e && e.get_message ? e.get_message() : String(e); $('status').textContent = $('loginerror').textContent = 'error: ' + m; log(m, 1); }
  function parse(r) { try { return JSON.parse(r); } catch (e) { log('bad JSON: ' + r, 1); return {}; } }
  function button(label, call) { return { h: '<input type="button" value="' + esc(label) + '" onclick="' + call + '" />' }; }
  function table(id, head, rows) {
    $(id).innerHTML = '<tr><th>' + head.join('</th><th>') + '</th></tr>' + rows.map(function (r) {
      return '<tr><td>' + r.map(function (c) { return c && c.h ? c.h : esc(c); }).join('</td><td>') + '</td></tr>';
    }).join('');
  }
  function fill(id, items, key, name) {
    var sel = $(id), v = sel.value, h = items.map(function (i) { return '<option value="' + esc(i[key]) + '">' + esc(i[name]) + '</option>'; }).join('');
    if (sel.getAttribute('data-h') !== h) { sel.innerHTML = h; sel.setAttribute('data-h', h); if (v) sel.value = v; }
  }
  function queuename(id) { for (var i = 0; i < su.queues.length; i++) if (su.queues[i].queuenameid == id) return su.queues[i].queuename; return id; }
  function yes(v) { return v == '1' ? 'yes' : 'no'; }

  // JSON of get_alldata: svg_sp_supervisorinfo (database/visualgroups.sql): queues[{..., users[]}], users[], warnings[], lastwarningid
  // login_to_supervisor / serverlogin_via_token answer "<userid>;<json>": -1 bad credentials or token, -2 no licence or role, -3 error
  function login() {
    $('loginerror').textContent = '';
    PageMethods.login_to_supervisor($('username').value, $('password').value, function (r) { loggedin(r, 'login'); }, failed);
  }
  function loggedin(r, how) {
    var i = r.indexOf(';'), id = parseInt(r.substring(0, i), 10);
    if (!(id > 0)) {
      localStorage.removeItem('vgsutoken');
      if (how == 'login') $('loginerror').textContent = id == -1 ? 'Wrong user name or password' : id == -2 ? 'No supervisor licence or not a supervisor' : 'Error';
      log(how + ' refused: ' + id, 2);
      return;
    }
    var d = parse(r.substring(i + 1));
    localStorage.setItem('vgsutoken', d.token); localStorage.setItem('vgsuid', id);
    su.id = id; su.last = -1;
    $('supervisorname').textContent = d.name;
    $('loginpanel').className = 'hidden'; $('main').className = '';
    $('warnings').innerHTML = '';
    render(d); schedule(d);
  }
  function logoff(why) {
    su.id = 0; clearTimeout(su.timer);
    localStorage.removeItem('vgsutoken'); localStorage.removeItem('vgsuid');
    $('main').className = 'hidden'; $('loginpanel').className = ''; $('loginerror').textContent = why;
  }

  function schedule(d) {
    if (d && d.refreshinmilliseconds) su.refresh = parseInt(d.refreshinmilliseconds, 10) || 5000;
    clearTimeout(su.timer);
    if (su.id > 0) su.timer = setTimeout(poll, su.refresh);
  }
  function poll() {
    PageMethods.get_alldata(su.id, su.last, function (r) {
      if (!(su.id > 0)) return;
      var d = parse(r);
      if (d.afterlogin == '2') { log('logged in elsewhere', 2); logoff('Logged in elsewhere'); return; }
      render(d); schedule(d);
    }, function (e) { failed(e); schedule(); });
  }

  function render(d) {
    $('status').textContent = d.errormessage ? 'error: ' + d.errormessage : 'updated ' + new Date().toLocaleTimeString();
    if (d.queues) {
      su.queues = d.queues;
      table('queues', ['Queue', 'Waiting', 'Longest (s)', 'Answered', 'Missed', 'Service level %', 'Available', 'Busy', 'Agents (priority)'],
        su.queues.map(function (q) {
          return [q.queuename, q.waiting, q.longestwaiting, q.answered, q.missed, q.servicelevel, q.available, q.busy,
            (q.users || []).map(function (u) { return u.username + ' (' + u.priority + ')'; }).join(', ')];
        }));
      fill('mq', su.queues, 'queuenameid', 'queuename'); fill('sq', su.queues, 'queuenameid', 'queuename');
    }
    if (d.users) {
      table('agents', ['Agent', 'Logged in', 'Swyx', 'State', 'Busy', 'Wrap-up', 'Waiting (s)'], d.users.map(function (u) {
        return [u.username, yes(u.vglogin), yes(u.swyxlogin), u.state, yes(u.busystate), yes(u.wrapupactive), u.waitingseconds];
      }));
      fill('mu', d.users, 'userid', 'username');
    }
    (d.warnings || []).forEach(function (w) {
      var row = $('warnings').insertRow(0);
      row.className = 'level' + w.warninglevel;
      row.innerHTML = '<td>' + [w.logdate, queuename(w.queuenameid), types[w.type] || w.type, w.value + ' / ' + w.parameter].map(esc).join('</td><td>') + '</td>';
    });
    if (d.lastwarningid) su.last = Math.max(su.last, parseInt(d.lastwarningid, 10));
  }

  function change_user_queue() {
    var mode = parseInt($('mmode').value, 10);
    PageMethods.server_change_user_queue(mode + 1, parseInt($('mu').value, 10), parseInt($('mq').value, 10), mode, parseInt($('mvalue').value, 10),
      function (r) { $('mresult').textContent = r.charAt(0) == '1' ? 'done' : 'failed'; poll(); }, failed);
  }
  function update_queue() {
    PageMethods.update_server_queue(parseInt($('sq').value, 10), parseInt($('sfield').value, 10), parseInt($('sint').value, 10) || 0, $('sstring').value,
      function () { $('sresult').textContent = 'saved'; poll(); }, failed);
  }
  function load_announcements() {
    PageMethods.get_system_announcements(function (r) {
      var a = parse(r).announcements || [];
      fill('announcements', [{ name: '' }].concat(a), 'name', 'name');
      $('sresult').textContent = a.length + ' announcements';
    }, failed);
  }
  // rows of svg_ta_warnings: a warningid, b queuenameid, c type, d level, e timeout, f parameter, g value, h logdate, i userid
  function load_notcenter() {
    PageMethods.get_serverwarnings_for_notcenter(su.id, 0, 0, 0, function (r) {
      table('notcenter', ['Time', 'Queue', 'Warning', 'Level', 'Value / limit', ''], (parse(r).data || []).map(function (w) {
        return [w.h, queuename(w.b), types[w.c] || w.c, w.d, w.g + ' / ' + w.f, button('Dismiss', 'dismiss(' + parseInt(w.a, 10) + ')')];
      }));
    }, failed);
  }
  function dismiss(warningid) { PageMethods.remove_serverwarning_for_supervisor(warningid, su.id, load_notcenter, failed); }

  window.onload = function () {
    var token = localStorage.getItem('vgsutoken'), id = parseInt(localStorage.getItem('vgsuid'), 10);
    if (token && id > 0) PageMethods.serverlogin_via_token(token, id, function (r) { loggedin(r, 'token'); }, failed);
  };
</script>
</body>
</html>
