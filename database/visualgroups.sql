-- VisualGroups database schema, PostgreSQL 15 dialect.
-- Stands in for the product's SQL Server database: loaded into database `visualgroups` by the
-- SQL Server stand-in's start script (stubs/tds, scripts/db.sh) as superuser, e.g.
--   psql -v ON_ERROR_STOP=1 -d visualgroups -f database/visualgroups.sql
-- The svg_sp_* stored procedures are functions called as stubs/tds/CALLING.md describes
-- (`select * from svg_sp_x("arg" => value, ...)`, OUT arguments = output parameters).
-- Types as the client sees them: int -> integer, bit -> boolean, nvarchar -> citext
-- (case-insensitive like SQL Server's default collation), datetime -> timestamp(3),
-- varbinary -> bytea.

create extension if not exists citext;
create schema if not exists dbo;
do $$ begin execute format('alter database %I set search_path = dbo, public', current_database()); end $$;
set search_path = dbo, public;

------------------------------------------------------------------------------------------------
-- T-SQL functions and operators the inline SQL uses
------------------------------------------------------------------------------------------------

create function getdate() returns timestamp language sql stable as 'select localtimestamp(3)';
create function isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';
-- isnull(settingvalue, 0): SQL Server converts to the first argument's type
create function isnull(citext, integer) returns citext language sql immutable as 'select coalesce($1, $2::text::citext)';
create function isnull(text, integer) returns text language sql immutable as 'select coalesce($1, $2::text)';
create function isnull(citext, citext) returns citext language sql immutable as 'select coalesce($1, $2)';
create function isnull(text, text) returns text language sql immutable as 'select coalesce($1, $2)';
create function datalength(bytea) returns integer language sql immutable as 'select octet_length($1)';
create function datalength(text) returns integer language sql immutable as 'select 2 * length($1)';
create function len(text) returns integer language sql immutable as 'select length(rtrim($1))';
create function scope_identity() returns integer language sql volatile as 'select lastval()::integer';

-- dateadd(part, n, d): the TDS translator quotes the datepart keyword
create function dateadd(part text, n integer, d timestamp) returns timestamp language sql immutable as $$
  select d + n * case lower(part)
    when 'year' then interval '1 year' when 'yy' then interval '1 year' when 'yyyy' then interval '1 year'
    when 'quarter' then interval '3 months' when 'qq' then interval '3 months' when 'q' then interval '3 months'
    when 'month' then interval '1 month' when 'mm' then interval '1 month' when 'm' then interval '1 month'
    when 'week' then interval '7 days' when 'wk' then interval '7 days' when 'ww' then interval '7 days'
    when 'hour' then interval '1 hour' when 'hh' then interval '1 hour'
    when 'minute' then interval '1 minute' when 'mi' then interval '1 minute' when 'n' then interval '1 minute'
    when 'second' then interval '1 second' when 'ss' then interval '1 second' when 's' then interval '1 second'
    when 'millisecond' then interval '1 millisecond' when 'ms' then interval '1 millisecond'
    else interval '1 day' end $$;

-- datediff(part, a, b): number of part boundaries crossed (T-SQL semantics), int
create function datediff(part text, a timestamp, b timestamp) returns integer language sql immutable as $$
  select (case lower(part)
    when 'year' then extract(year from b) - extract(year from a)
    when 'yy' then extract(year from b) - extract(year from a)
    when 'yyyy' then extract(year from b) - extract(year from a)
    when 'quarter' then (extract(year from b) * 4 + extract(quarter from b)) - (extract(year from a) * 4 + extract(quarter from a))
    when 'month' then (extract(year from b) * 12 + extract(month from b)) - (extract(year from a) * 12 + extract(month from a))
    when 'mm' then (extract(year from b) * 12 + extract(month from b)) - (extract(year from a) * 12 + extract(month from a))
    when 'm' then (extract(year from b) * 12 + extract(month from b)) - (extract(year from a) * 12 + extract(month from a))
    when 'week' then ((b::date - extract(dow from b)::int) - (a::date - extract(dow from a)::int)) / 7
    when 'wk' then ((b::date - extract(dow from b)::int) - (a::date - extract(dow from a)::int)) / 7
    when 'hour' then extract(epoch from date_trunc('hour', b) - date_trunc('hour', a)) / 3600
    when 'hh' then extract(epoch from date_trunc('hour', b) - date_trunc('hour', a)) / 3600
    when 'minute' then extract(epoch from date_trunc('minute', b) - date_trunc('minute', a)) / 60
    when 'mi' then extract(epoch from date_trunc('minute', b) - date_trunc('minute', a)) / 60
    when 'n' then extract(epoch from date_trunc('minute', b) - date_trunc('minute', a)) / 60
    when 'second' then extract(epoch from date_trunc('second', b) - date_trunc('second', a))
    when 'ss' then extract(epoch from date_trunc('second', b) - date_trunc('second', a))
    when 's' then extract(epoch from date_trunc('second', b) - date_trunc('second', a))
    when 'millisecond' then extract(epoch from date_trunc('milliseconds', b) - date_trunc('milliseconds', a)) * 1000
    when 'ms' then extract(epoch from date_trunc('milliseconds', b) - date_trunc('milliseconds', a)) * 1000
    else b::date - a::date end)::integer $$;

-- bit columns are boolean: `active = 1`, `wasconnected <> 0`, `set active = 0`, `values (..., 1)`
create function bool_eq_int(boolean, integer) returns boolean language sql immutable as 'select $1 = ($2 <> 0)';
create function int_eq_bool(integer, boolean) returns boolean language sql immutable as 'select ($1 <> 0) = $2';
create function bool_ne_int(boolean, integer) returns boolean language sql immutable as 'select $1 <> ($2 <> 0)';
create function int_ne_bool(integer, boolean) returns boolean language sql immutable as 'select ($1 <> 0) <> $2';
create operator = (leftarg = boolean, rightarg = integer, function = bool_eq_int, commutator = =, negator = <>);
create operator = (leftarg = integer, rightarg = boolean, function = int_eq_bool, commutator = =, negator = <>);
create operator <> (leftarg = boolean, rightarg = integer, function = bool_ne_int, commutator = <>, negator = =);
create operator <> (leftarg = integer, rightarg = boolean, function = int_ne_bool, commutator = <>, negator = =);
-- integer -> boolean in assignments (pg_cast is per database: this changes only `visualgroups`)
update pg_catalog.pg_cast set castcontext = 'a' where castsource = 'integer'::regtype and casttarget = 'boolean'::regtype;

------------------------------------------------------------------------------------------------
-- Tables
------------------------------------------------------------------------------------------------

create table svg_ta_globalsettings (
  settingname citext primary key, settingvalue citext, settingbinvalue bytea, settingbigbinvalue bytea);

create table svg_ta_users (
  userid integer generated by default as identity primary key, swyxuserid integer, name citext,
  active boolean default true, role integer default 1, aftercalltimemode integer default 0, avatar citext,
  comment citext, useremailaddress citext, publicnumbers citext, internalnumbers citext,
  deactivationdate timestamp(3), supervisor_refreshseconds integer default 5,
  supervisor_allqueues integer default 1, supervisor_allusers integer default 1,
  supervisor_lastactivity timestamp(3), sutoken bytea);
create index on svg_ta_users (swyxuserid);

create table svg_ta_swyxusers (swyxuserid integer primary key, swyxusername citext);
create table svg_ta_swyxgroups (swyxgroupid integer primary key, swyxgroupname citext);
create table svg_ta_swyxgroupmembers (swyxgroupid integer, swyxuserid integer, primary key (swyxgroupid, swyxuserid));

create table svg_ta_queuenames (
  queuenameid integer generated by default as identity primary key, queuename citext, swyxuserid integer,
  active boolean default true, priority integer default 5, queuecolorfg integer default 255255255,
  queuecolorbg integer default 0, callstrategy integer default 0, language integer default 1,
  ringtime integer default 20, maxwaitingtime integer default 0, maxwaitingtimenumber citext default '',
  maxwaitingtimenumbermode integer default 0, forward_nousernumber citext default '',
  maxnumberwaiting integer default 0, forwardmaxnumberwaiting citext default '', closed_number citext default '',
  wrapuptime integer default 0, notifycolourokfg integer default 0, notifycolourokbg integer default 0,
  notifycolournotokfg integer default 255255255, notifycolournotokbg integer default 255000000,
  license integer default 0, allowuserstochangepreferences boolean default true, holdmusic citext default '',
  lastusermode integer default 0, lastusercallwithinseconds integer default 0,
  lastuserwaitforuserseconds integer default 0, callvalidminseconds integer default 0,
  categorizemode integer default 0, rangmodeannouncement integer default 0, offercallback integer default 0,
  callbackinterval integer default 0, callbackconnectto citext default '', callbackannouncement citext default '',
  defaultcategory integer default 0, welcome_vf_opened citext default '', welcome_vf_closed citext default '',
  rankannouncementvf citext default '', disconnectafterwelcomevf boolean default false,
  open_close_times boolean default false,
  monday_open_close boolean default true, monday_open integer default 800, monday_close integer default 1700,
  monday_pause_open_close boolean default false, monday_pause_open integer default 1200, monday_pause_close integer default 1300,
  tuesday_open_close boolean default true, tuesday_open integer default 800, tuesday_close integer default 1700,
  tuesday_pause_open_close boolean default false, tuesday_pause_open integer default 1200, tuesday_pause_close integer default 1300,
  wednesday_open_close boolean default true, wednesday_open integer default 800, wednesday_close integer default 1700,
  wednesday_pause_open_close boolean default false, wednesday_pause_open integer default 1200, wednesday_pause_close integer default 1300,
  thursday_open_close boolean default true, thursday_open integer default 800, thursday_close integer default 1700,
  thursday_pause_open_close boolean default false, thursday_pause_open integer default 1200, thursday_pause_close integer default 1300,
  friday_open_close boolean default true, friday_open integer default 800, friday_close integer default 1700,
  friday_pause_open_close boolean default false, friday_pause_open integer default 1200, friday_pause_close integer default 1300,
  saturday_open_close boolean default false, saturday_open integer default 800, saturday_close integer default 1700,
  saturday_pause_open_close boolean default false, saturday_pause_open integer default 1200, saturday_pause_close integer default 1300,
  sunday_open_close boolean default false, sunday_open integer default 800, sunday_close integer default 1700,
  sunday_pause_open_close boolean default false, sunday_pause_open integer default 1200, sunday_pause_close integer default 1300,
  ignore_away boolean default false, auto_logoff boolean default false,
  waiting_parameter integer, agentsbusy_parameter integer, agentsavailable_parameter integer,
  avgwaitingtime_parameter integer, servicelevel_parameter integer, missed_parameter integer,
  warning_timeoutseconds integer default 300, ca_gap integer default 0, ra_timeout integer default 0,
  agent_by_name integer default 0);

-- mode = time criterion * 100 + quantity criterion * 2 + hidden (1 = queue not shown in the visible queue)
create table svg_ta_queuemembers (
  queuenameid integer, userid integer, mode integer default 100, priority integer default 5,
  visualpriority integer default 5, waitingnrcrit integer default 0, waitingtimecrit integer default 1,
  notifynrcrit integer default 2, notifytimecrit integer default 30, dashboard integer default 1,
  missedcalls integer default 1, skilllevel integer default -1, skilldescription citext, follow integer,
  notifycolourokbg integer, notifycolourokfg integer, notifycolournotokbg integer, notifycolournotokfg integer,
  primary key (queuenameid, userid));

-- one row per VG user: live state (state 3 available, 4 away, 5 do not disturb, 6 client not available)
create table svg_ta_queuewaitingusers (
  userid integer primary key, state integer default 3, waitingsince timestamp(3) default getdate(),
  ucstatus integer default 0, persistentucstatus integer default 0, ucloginstatus integer default 0,
  heartbeat timestamp(3), suspendtime timestamp(3), busystatus integer default 0, numlines integer default 0,
  extension citext default '', swyxusername citext, ipaddress citext, loginorigin integer,
  logintime timestamp(3), cancelcallids citext default '');

-- call history (svg_ta_queue) and calls being handled (svg_ta_queueactual, same queueid)
-- result: 0 waiting, 1 offered to `phone`, 10 callback requested, 11 caller hung up, 12 no agent,
-- 13 waiting time exceeded, 14 routed out (closed / too many waiting), 20 answered
create table svg_ta_queue (
  queueid integer generated by default as identity primary key, queuenameid integer, callid integer,
  called citext, priority integer default 0, starttime timestamp(3) default getdate(), calling citext,
  userrequesttime timestamp(3), userid integer, phone citext default '', connectiontry integer default 0,
  connectiontime timestamp(3), disconnectiontime timestamp(3), endtime timestamp(3), result integer default 0,
  livedate timestamp(3), callingname citext default '', specialrouting integer default 0,
  connectedusername citext, connecteduserid integer, connecteduseroutsidevggroup integer default 0,
  lastusermode integer default 0, lastuserid integer, lastusermodevalid timestamp(3));
create index on svg_ta_queue (queuenameid, starttime);
create index on svg_ta_queue (callid);
create table svg_ta_queueactual (like svg_ta_queue including defaults, primary key (queueid));

create table svg_ta_usercalls (
  id integer generated by default as identity primary key, userid integer, callid integer,
  isoutgoingcall boolean default false, wasconnected boolean default false, discreason integer default 0,
  starttime timestamp(3), finishedtime timestamp(3), callextension citext, calledextension citext,
  calledname citext, peersnumber citext, peerspabxusername citext, lcrprefix citext, chargingdetails citext,
  category integer, categoryentered timestamp(3), logdate timestamp(3) default getdate());
create index on svg_ta_usercalls (userid, callid);

create table svg_ta_usercalldaysummaries (
  userid integer, day date, answered integer default 0, missed integer default 0, talkseconds integer default 0);

create table svg_ta_userslog (
  id integer generated by default as identity primary key, userid integer, queuenameid integer,
  login timestamp(3), logout timestamp(3));

create table svg_ta_wrapuplogs (
  wrapuplogid integer generated by default as identity primary key, userid integer, action integer,
  callid integer, duration integer, logtime timestamp(3) default getdate());

create table svg_ta_skills (skillid integer generated by default as identity primary key, name citext, active boolean default true);
create table svg_ta_userskills (userid integer, skillid integer, skilllevel integer, primary key (userid, skillid));
create table svg_ta_queueskills (queuenameid integer, skillid integer, sequence integer, primary key (queuenameid, skillid));
create table svg_ta_callcategories (callcategoryid integer generated by default as identity primary key, name citext, active boolean default true);
create table svg_ta_queuecallcategories (queuenameid integer, callcategoryid integer, sequence integer, primary key (queuenameid, callcategoryid));

create table svg_ta_supervisorqueues (supervisorid integer, queuenameid integer, sequence integer, primary key (supervisorid, queuenameid));
create table svg_ta_supervisorusers (supervisorid integer, userid integer, primary key (supervisorid, userid));

-- type: 1 waiting, 2 agents busy, 3 agents available, 4 average waiting time, 5 service level, 6 missed
create table svg_ta_warnings (
  warningid integer generated by default as identity primary key, queuenameid integer, userid integer,
  type integer, warninglevel integer, warning_timeout integer, parameter integer, value integer,
  logdate timestamp(3) default getdate());
create table svg_ta_warningbin (warningid integer, supervisorid integer, primary key (warningid, supervisorid));

create table svg_ta_wallboardconfigurations (
  wallboardid integer generated by default as identity primary key, wallboardname citext, displayname citext,
  design integer default 0, language integer default 1, refreshinseconds integer default 5,
  waiting_parameter integer, agentsbusy_parameter integer, agentsavailable_parameter integer,
  avgwaitingtime_parameter integer, servicelevel_parameter integer, missed_parameter integer,
  wallboardtype integer default 0, authorisation integer default 0, no_userdetails boolean default false);
create table svg_ta_wallboardqueues (
  wallboardid integer, queuenameid integer, waiting_parameter integer, agentsbusy_parameter integer,
  agentsavailable_parameter integer, avgwaitingtime_parameter integer, servicelevel_parameter integer,
  missed_parameter integer, sequence integer, primary key (wallboardid, queuenameid));
create table svg_ta_wallboardusers (wallboardid integer, userid integer, sequence integer, primary key (wallboardid, userid));

create table svg_ta_reportdefinitions (
  reportid integer generated by default as identity primary key, name citext, frequencytype integer default 0,
  frequencydaysofweek integer default 0, frequencyexecutiontime timestamp(3), reportdatetype integer default 0,
  torecipients citext, ccrecipients citext, bccrecipients citext, subject citext, body citext,
  htmllayout boolean default true, importance boolean default false, readconfirmation boolean default false,
  attachments citext, hiddenattachments citext, smtpconfigurationid integer, language integer default 1,
  starttime_officehours timestamp(3), endtime_officehours timestamp(3), interval_in_minutes integer default 60,
  userstatistics boolean default false);
create table svg_ta_reportqueues (reportid integer, queuenameid integer, primary key (reportid, queuenameid));
create table svg_ta_reportlogs (id integer generated by default as identity primary key, reportid integer,
  executiondatetime timestamp(3), reportdate timestamp(3));
create table svg_ta_reportrequests (reportrequestid integer generated by default as identity primary key,
  reportid integer, request citext, processed timestamp(3));
create table svg_ta_templateemailbodies (language integer primary key, emailbody citext, emailpictures citext, emailsubject citext);
create table svg_ta_queueowners ("database" citext);

-- authorisation = use authentication * 2 + use SSL; status 0 queued (sent from startdatetime on), 10 sent,
-- 11 given up after 6 failed tries, 12 refused by the server (reply 510 or above), not tried again
create table svg_ta_smtpconfigurations (
  smtpconfigurationid integer generated by default as identity primary key, name citext, server citext,
  port integer, authorisation integer default 0, username citext, password bytea, certificate citext,
  "from" citext, "to" citext, cc citext, bcc citext);
create table svg_ta_smtpmails (
  smtpmailid integer generated by default as identity primary key, smtpconfigurationid integer,
  "from" citext, "to" citext, cc citext, bcc citext, subject citext, body citext, attachments citext,
  hiddenattachments citext, isbodyhtml boolean default false, status integer default 0, tries integer default 0,
  startdatetime timestamp(3) default getdate(), statusdatetime timestamp(3));

------------------------------------------------------------------------------------------------
-- Rows the code reads and never writes
------------------------------------------------------------------------------------------------

insert into svg_ta_globalsettings (settingname, settingvalue, settingbinvalue) values
  ('VGKey', null, decode(md5(random()::text) || md5(random()::text), 'hex')),  -- AES key, 32 bytes, made at load
  ('adminlanguage', '1', null),                  -- 0 German, 1 English
  ('reportbasepath', '', null),                  -- empty: reports go below %APPDATA%
  ('ldaptimeoutinseconds', '8', null),
  ('addroutingoptionwithoutprio', '0', null),
  ('nonswyxitsupport', '0', null);

insert into svg_ta_templateemailbodies (language, emailsubject, emailbody, emailpictures) values
  (0, 'Swyx VisualGroups [VG_reporttypesubject]', '<html><body><p>[VG_reporttypebody]</p><p>[VG_reporttypebodydescription]</p></body></html>', ''),
  (1, 'Swyx VisualGroups [VG_reporttypesubject]', '<html><body><p>[VG_reporttypebody]</p><p>[VG_reporttypebodydescription]</p></body></html>', ''),
  (2, 'Swyx VisualGroups [VG_reporttypesubject]', '<html><body><p>[VG_reporttypebody]</p><p>[VG_reporttypebodydescription]</p></body></html>', ''),
  (3, 'Swyx VisualGroups [VG_reporttypesubject]', '<html><body><p>[VG_reporttypebody]</p><p>[VG_reporttypebodydescription]</p></body></html>', ''),
  (4, 'Swyx VisualGroups [VG_reporttypesubject]', '<html><body><p>[VG_reporttypebody]</p><p>[VG_reporttypebodydescription]</p></body></html>', '');

------------------------------------------------------------------------------------------------
-- Helpers of the procedures
------------------------------------------------------------------------------------------------

-- active VG users with their live state
create view svg_vw_agents as
select u.userid, u.swyxuserid, u.name, coalesce(nullif(u.avatar, ''), ' ') as avatar,
  coalesce(w.ucstatus, 0) as ucstatus, coalesce(w.state, 0) as state,
  case when coalesce(w.busystatus, 0) > 0 then 1 else 0 end as busy,
  case when w.ucloginstatus = 1 or w.heartbeat > getdate() - interval '1 minute' then 1 else 0 end as vglogin,
  case when w.ucstatus in (1, 2, 4, 5) then 1 else 0 end as swyxlogin,
  case when w.suspendtime > getdate() then 1 else 0 end as wrapup,
  greatest(0, datediff('second', coalesce(w.waitingsince, getdate()), getdate())) as waitingseconds,
  coalesce(nullif(w.extension, ''), nullif((regexp_split_to_array(btrim(coalesce(u.internalnumbers, ''), ' ,;'), '[ ,;]+'))[1], ''), u.name) as phone
from svg_ta_users u left join svg_ta_queuewaitingusers w on w.userid = u.userid
where u.active;

-- seconds of the time criteria 2..6 (1 = immediately, 0/7 = none); row 0 of svg_sp_getqueuesforusers
create function svg_fn_timecrit(n integer) returns integer language sql immutable as
  'select (array[10, 20, 30, 60, 120])[n - 1]';

-- may member `mode` see / get a call of a queue with `nwaiting` calls that waited `secs` seconds
create function svg_fn_criteria(mode integer, nwaiting integer, secs integer) returns boolean language sql immutable as $$
  select (mode % 100 / 2 > 1 and nwaiting >= mode % 100 / 2)
      or (mode / 100 = 1)
      or (mode / 100 between 2 and 6 and secs >= svg_fn_timecrit(mode / 100)) $$;

-- is the queue open at time t (open/close times as hhmm)
create function svg_fn_isopen(qid integer, t timestamp) returns boolean language sql stable as $$
  select not q.open_close_times or coalesce((
    select o.dayopen and hm >= o.op and hm < o.cl and not (o.pause and hm >= o.pop and hm < o.pcl)
    from (values
      (1, q.monday_open_close, q.monday_open, q.monday_close, q.monday_pause_open_close, q.monday_pause_open, q.monday_pause_close),
      (2, q.tuesday_open_close, q.tuesday_open, q.tuesday_close, q.tuesday_pause_open_close, q.tuesday_pause_open, q.tuesday_pause_close),
      (3, q.wednesday_open_close, q.wednesday_open, q.wednesday_close, q.wednesday_pause_open_close, q.wednesday_pause_open, q.wednesday_pause_close),
      (4, q.thursday_open_close, q.thursday_open, q.thursday_close, q.thursday_pause_open_close, q.thursday_pause_open, q.thursday_pause_close),
      (5, q.friday_open_close, q.friday_open, q.friday_close, q.friday_pause_open_close, q.friday_pause_open, q.friday_pause_close),
      (6, q.saturday_open_close, q.saturday_open, q.saturday_close, q.saturday_pause_open_close, q.saturday_pause_open, q.saturday_pause_close),
      (7, q.sunday_open_close, q.sunday_open, q.sunday_close, q.sunday_pause_open_close, q.sunday_pause_open, q.sunday_pause_close))
      as o(dow, dayopen, op, cl, pause, pop, pcl),
      (select extract(hour from t)::int * 100 + extract(minute from t)::int as hm) h
    where o.dow = extract(isodow from t)), false)
  from svg_ta_queuenames q where q.queuenameid = qid $$;

-- copy a live call to its history row
create function svg_fn_synccall(qid integer) returns void language sql as $$
  update svg_ta_queue q set queuenameid = a.queuenameid, callid = a.callid, called = a.called, priority = a.priority,
    starttime = a.starttime, calling = a.calling, userrequesttime = a.userrequesttime, userid = a.userid, phone = a.phone,
    connectiontry = a.connectiontry, connectiontime = a.connectiontime, disconnectiontime = a.disconnectiontime,
    endtime = a.endtime, result = a.result, livedate = a.livedate, callingname = a.callingname,
    specialrouting = a.specialrouting, connectedusername = a.connectedusername, connecteduserid = a.connecteduserid,
    connecteduseroutsidevggroup = a.connecteduseroutsidevggroup, lastusermode = a.lastusermode,
    lastuserid = a.lastuserid, lastusermodevalid = a.lastusermodevalid
  from svg_ta_queueactual a where a.queueid = qid and q.queueid = qid $$;

-- the call id no longer concerns the user that had it offered or requested
create function svg_fn_cancelcall(uid integer, cid integer) returns void language sql as $$
  update svg_ta_queuewaitingusers set cancelcallids = case when coalesce(cancelcallids, '') = '' then cid::text
    else cancelcallids || ',' || cid end where userid = uid and uid is not null $$;

-- figures of a set of queues since a moment (calls in svg_ta_queue, live calls, logged-in members)
create function svg_fn_qstats(qids integer[], since timestamp)
returns table (calls integer, answered integer, missed integer, servicelevel integer, avwaitingtime integer,
  avspeakingtime integer, waiting integer, longestwaiting integer, available integer, busy integer, abandoned integer)
language sql stable as $$
  select h.calls, h.answered, h.missed,
    case when h.answered + h.missed = 0 then 100 else h.answered * 100 / (h.answered + h.missed) end,
    h.wait, h.talk, l.waiting, l.longest, a.available, a.busy, h.abandoned
  from (select count(*)::int calls, count(*) filter (where result = 20)::int answered,
          count(*) filter (where result between 11 and 14)::int missed,
          count(*) filter (where result = 11)::int abandoned,
          coalesce(avg(datediff('second', starttime, connectiontime)) filter (where result = 20), 0)::int wait,
          coalesce(avg(datediff('second', connectiontime, coalesce(disconnectiontime, getdate()))) filter (where result = 20), 0)::int talk
        from svg_ta_queue where queuenameid = any(qids) and starttime >= since) h,
       (select count(*)::int waiting, coalesce(max(datediff('second', starttime, getdate())), 0)::int longest
        from svg_ta_queueactual where queuenameid = any(qids) and result in (0, 1)) l,
       (select count(*) filter (where a.swyxlogin = 1)::int available,
               count(*) filter (where a.swyxlogin = 1 and (a.ucstatus = 2 or a.busy = 1))::int busy
        from svg_vw_agents a where a.vglogin = 1
          and a.userid in (select userid from svg_ta_queuemembers where queuenameid = any(qids))) a $$;

-- warning level 0/1/2 of a wallboard figure, -1 = no threshold (C# rules of wallboardvg.getwallboarddata)
create function svg_fn_warnlevel(kind text, val integer, p integer) returns integer language sql immutable as $$
  select case when p is null or p = -9999 then -1 when p between -102 and -100 then -(p + 100)
    when kind = 'sl' then case when val <= p then 2 when val <= p + (101 - p) / 2 then 1 else 0 end
    when kind = 'avw' then case when val >= p then 2 when val >= p * 0.75 + 0.5 then 1 else 0 end
    else case when val >= p then 2 when val >= (p + 1) / 2 then 1 else 0 end end $$;

-- JSON of agents (wallboard / supervisor)
create function svg_fn_agentjson(a svg_vw_agents) returns json language sql stable as $$
  select json_build_object('userid', a.userid::text, 'swyxuserid', coalesce(a.swyxuserid, 0)::text,
    'username', a.name::text, 'name', a.name::text, 'avatar', a.avatar::text, 'state', a.ucstatus::text,
    'busystate', a.busy::text, 'vglogin', a.vglogin::text, 'swyxlogin', a.swyxlogin::text,
    'wrapupactive', a.wrapup::text, 'waitingseconds', a.waitingseconds::text) $$;

-- start the wrap-up time of a user after a connected queue call
create function svg_fn_startwrapup(uid integer, cid integer, finished timestamp) returns void language sql as $$
  update svg_ta_queuewaitingusers w set suspendtime = case when u.aftercalltimemode = 3 then getdate() + interval '1 day'
      else coalesce(finished, getdate()) + q.wrapuptime * interval '1 second' end
  from svg_ta_users u, svg_ta_queuenames q
  where w.userid = uid and u.userid = uid and coalesce(q.wrapuptime, 0) > 0
    and q.queuenameid = (select queuenameid from svg_ta_queue where callid = cid order by queueid desc limit 1) $$;

------------------------------------------------------------------------------------------------
-- Stored procedures: agent page (uservg)
------------------------------------------------------------------------------------------------

create function svg_sp_getqueueuserid(username citext, out userid integer) language sql stable as $$
  select coalesce((select u.userid from svg_ta_users u where u.name = username and u.active order by u.userid limit 1), -1) $$;

-- origin 1 agent page, 2 UC/CRM login (ECR function 20), 3 admin creating missing rows
create function svg_sp_registerlogin(userid integer, swyxusername citext, ipaddress citext, loginorigin integer) returns void
language plpgsql as $$
#variable_conflict use_variable
begin
  if not exists (select 1 from svg_ta_users u where u.userid = userid) then return; end if;
  insert into svg_ta_queuewaitingusers (userid, heartbeat) values (userid, getdate() - interval '2 minutes')
    on conflict do nothing;
  update svg_ta_queuewaitingusers w set swyxusername = swyxusername, ipaddress = ipaddress, loginorigin = loginorigin
  where w.userid = userid;
  if loginorigin in (1, 2) then
    update svg_ta_queuewaitingusers w set heartbeat = getdate(), logintime = getdate(),
      ucloginstatus = case when loginorigin = 2 then 1 else w.ucloginstatus end where w.userid = userid;
    if not exists (select 1 from svg_ta_userslog l where l.userid = userid and l.logout is null) then
      insert into svg_ta_userslog (userid, queuenameid, login) values (userid, 0, getdate());
      insert into svg_ta_userslog (userid, queuenameid, login)
        select m.userid, m.queuenameid, getdate() from svg_ta_queuemembers m where m.userid = userid and m.priority > 0;
    end if;
  end if;
end $$;

-- row 0: the seconds of time criteria 2..6 in columns 0, 2, 3, 4, 5; then one row per active queue of the user
create function svg_sp_getqueuesforusers(userid integer)
returns table (queuenameid integer, queuename citext, mode integer, priority integer, notifynrcrit integer,
  notifytimecrit integer, okbg integer, okfg integer, notokbg integer, notokfg integer, dashboard integer,
  missedcalls integer, queuecolorbg integer, queuecolorfg integer, allowuserstochangepreferences boolean,
  visualpriority integer, skilllevel integer, callstrategy integer)
language plpgsql as $$
#variable_conflict use_column
begin
  update svg_ta_queuewaitingusers w set heartbeat = getdate() where w.userid = svg_sp_getqueuesforusers.userid;
  return query
    select svg_fn_timecrit(2), ''::citext, svg_fn_timecrit(3), svg_fn_timecrit(4), svg_fn_timecrit(5), svg_fn_timecrit(6),
      0, 0, 0, 0, 0, 0, 0, 0, false, 0, 0, 0
    union all
    (select q.queuenameid, q.queuename, coalesce(m.mode, 100), coalesce(m.priority, 5), coalesce(m.notifynrcrit, 0),
      coalesce(m.notifytimecrit, 0), coalesce(m.notifycolourokbg, q.notifycolourokbg, 0), coalesce(m.notifycolourokfg, q.notifycolourokfg, 0),
      coalesce(m.notifycolournotokbg, q.notifycolournotokbg, 0), coalesce(m.notifycolournotokfg, q.notifycolournotokfg, 0),
      coalesce(m.dashboard, 1), coalesce(m.missedcalls, 1), coalesce(q.queuecolorbg, 0), coalesce(q.queuecolorfg, 0),
      coalesce(q.allowuserstochangepreferences, false), coalesce(m.visualpriority, 5), coalesce(m.skilllevel, -1),
      coalesce(q.callstrategy, 0)
    from svg_ta_queuemembers m join svg_ta_queuenames q on q.queuenameid = m.queuenameid
    where m.userid = svg_sp_getqueuesforusers.userid and q.active order by q.queuename, q.queuenameid);
end $$;

-- calls waiting in the user's queues that the user's criteria let him see
create function svg_sp_visiblequeue(userid integer)
returns table (queueid integer, callid integer, result integer, phone citext, starttime timestamp, queuenameid integer,
  queuename citext, calling citext, callingname citext, campaignid integer)
language sql stable as $$
  select a.queueid, a.callid, a.result, a.phone, a.starttime, a.queuenameid, q.queuename, a.calling, a.callingname, a.queuenameid
  from svg_ta_queueactual a join svg_ta_queuenames q on q.queuenameid = a.queuenameid and q.active
    join svg_ta_queuemembers m on m.queuenameid = a.queuenameid and m.userid = svg_sp_visiblequeue.userid
  where a.result in (0, 1) and m.priority > 0 and m.mode % 2 = 0
    and svg_fn_criteria(m.mode, (select count(*)::int from svg_ta_queueactual b where b.queuenameid = a.queuenameid and b.result in (0, 1)),
                        datediff('second', a.starttime, getdate()))
  order by m.visualpriority, a.priority desc, a.starttime $$;

-- inboundmode: 1000+v hidden flag, 2000+n quantity criterion, 3000+n time criterion, 8000+v missed calls shown,
-- 9000+v dashboard, 10000+p priority, below 1000 the mode itself; queuenameid 0 = all queues of the user
create function svg_sp_setuserinboundmode(userid integer, queuenameid integer, inboundmode integer) returns void
language sql as $$
  update svg_ta_queuemembers m set
    mode = case when inboundmode < 1000 then inboundmode
      when inboundmode between 1000 and 1001 then m.mode - m.mode % 2 + (inboundmode - 1000)
      when inboundmode between 2000 and 2999 then m.mode / 100 * 100 + (inboundmode - 2000) * 2 + m.mode % 2
      when inboundmode between 3000 and 3999 then (inboundmode - 3000) * 100 + m.mode % 100
      else m.mode end,
    missedcalls = case when inboundmode between 8000 and 8001 then inboundmode - 8000 else m.missedcalls end,
    dashboard = case when inboundmode between 9000 and 9001 then inboundmode - 9000 else m.dashboard end,
    priority = case when inboundmode between 10000 and 10999 then inboundmode - 10000 else m.priority end
  where m.userid = svg_sp_setuserinboundmode.userid
    and (svg_sp_setuserinboundmode.queuenameid = 0 or m.queuenameid = svg_sp_setuserinboundmode.queuenameid) $$;

-- item 1 notify count, 2 notify seconds, 3 normal icon colour, 4 normal text colour, 5 alert icon colour, 6 alert text colour
create function svg_sp_setagentnotifyvalue(userid integer, campaignid integer, item integer, value integer) returns void
language sql as $$
  update svg_ta_queuemembers m set
    notifynrcrit = case when item = 1 then value else m.notifynrcrit end,
    notifytimecrit = case when item = 2 then value else m.notifytimecrit end,
    notifycolourokbg = case when item = 3 then value else m.notifycolourokbg end,
    notifycolourokfg = case when item = 4 then value else m.notifycolourokfg end,
    notifycolournotokbg = case when item = 5 then value else m.notifycolournotokbg end,
    notifycolournotokfg = case when item = 6 then value else m.notifycolournotokfg end
  where m.userid = svg_sp_setagentnotifyvalue.userid and (campaignid = 0 or m.queuenameid = campaignid) $$;

create function svg_sp_setvisualpriority(userid integer, queuenameid integer, value integer) returns void language sql as $$
  update svg_ta_queuemembers m set visualpriority = value
  where m.userid = svg_sp_setvisualpriority.userid and (svg_sp_setvisualpriority.queuenameid = 0 or m.queuenameid = svg_sp_setvisualpriority.queuenameid) $$;

-- the agent picked a waiting call: ECR function 11 (svg_sp_anyqueueclientrequests) hands it to him
create function svg_sp_getcallfromvisiblequeue(username citext, callid integer) returns void language sql as $$
  select svg_fn_cancelcall(a.userid, a.callid) from svg_ta_queueactual a join svg_ta_users u on u.name = username and u.active
  where a.callid = svg_sp_getcallfromvisiblequeue.callid and a.result = 1 and a.userid <> u.userid;
  update svg_ta_queueactual a set userrequesttime = getdate(),
    userid = (select u.userid from svg_ta_users u where u.name = username and u.active order by u.userid limit 1)
  where a.callid = svg_sp_getcallfromvisiblequeue.callid and a.result in (0, 1);
  select svg_fn_synccall(a.queueid) from svg_ta_queueactual a where a.callid = svg_sp_getcallfromvisiblequeue.callid $$;

-- text for client.notify('...'): queues over the user's notify criteria (sw14 = SwyxIt! client notifications)
create function svg_sp_getnotifications(userid integer, sw14 boolean, out info text) language sql stable as $$
  select case when not coalesce(sw14, false) then '' else coalesce(string_agg(replace(replace(q.queuename, '''', ''), '\', '') || ': ' || n.cnt, ' | '
    order by q.queuename), '') end
  from svg_ta_queuemembers m join svg_ta_queuenames q on q.queuenameid = m.queuenameid and q.active
    cross join lateral (select count(*)::int cnt, coalesce(max(datediff('second', a.starttime, getdate())), 0) longest
      from svg_ta_queueactual a where a.queuenameid = m.queuenameid and a.result in (0, 1)) n
  where m.userid = svg_sp_getnotifications.userid and m.priority > 0 and n.cnt > 0
    and ((m.notifynrcrit > 0 and n.cnt >= m.notifynrcrit) or (m.notifytimecrit > 0 and n.longest >= m.notifytimecrit)) $$;

-- call ids offered to / requested by the user that went to someone else or ended (each reported once)
create function svg_sp_getcancellations(userid integer, out info text, out count integer) language plpgsql as $$
#variable_conflict use_column
begin
  update svg_ta_queuewaitingusers w set cancelcallids = '' from svg_ta_queuewaitingusers o
  where w.userid = svg_sp_getcancellations.userid and o.userid = w.userid
  returning coalesce(o.cancelcallids, '') into info;
  info := coalesce(info, '');
  count := case when info = '' then 0 else array_length(string_to_array(info, ','), 1) end;
end $$;

-- the user's newest incoming queue call still needs a category
create function svg_sp_getcategoryindication(userid integer, out count integer) language sql stable as $$
  select case when exists (select 1 from svg_ta_usercalls c
    join lateral (select queuenameid from svg_ta_queue h where h.callid = c.callid order by h.queueid desc limit 1) h on true
    join svg_ta_queuenames q on q.queuenameid = h.queuenameid
    where c.userid = svg_sp_getcategoryindication.userid and c.wasconnected and not c.isoutgoingcall
      and c.category is null and q.categorizemode > 0 and c.logdate > getdate() - interval '1 hour'
      and c.id = (select max(id) from svg_ta_usercalls x where x.userid = c.userid and not x.isoutgoingcall)) then 1 else 0 end $$;

-- today's figures of the queues on the user's dashboard; queuenameid -3 none, -2 some, -1 all, else the one queue
create function svg_sp_getuserqueuestatistics(userid integer, out queuenameid integer, out queuecolorfg integer,
  out queuecolorbg integer, out name text, out answeredcalls integer, out ownansweredcalls integer, out missed integer,
  out ownmissed integer, out callingtime integer, out owncallingtime integer, out waitingtime integer, out waiting integer,
  out loggedin integer, out servicelevel integer, out verbroken integer)
language plpgsql stable as $$
#variable_conflict use_column
declare qids integer[]; nall integer; swid integer; today timestamp := date_trunc('day', getdate());
begin
  select array_agg(m.queuenameid) filter (where m.dashboard = 1), count(*) into qids, nall
  from svg_ta_queuemembers m join svg_ta_queuenames q on q.queuenameid = m.queuenameid and q.active
  where m.userid = svg_sp_getuserqueuestatistics.userid;
  qids := coalesce(qids, '{}');
  select u.swyxuserid into swid from svg_ta_users u where u.userid = svg_sp_getuserqueuestatistics.userid;
  queuecolorfg := 0; queuecolorbg := 0; name := '';
  if cardinality(qids) = 0 then queuenameid := -3;
  elsif cardinality(qids) = 1 then
    select q.queuenameid, coalesce(q.queuecolorfg, 0), coalesce(q.queuecolorbg, 0), q.queuename
      into queuenameid, queuecolorfg, queuecolorbg, name from svg_ta_queuenames q where q.queuenameid = qids[1];
  elsif cardinality(qids) = nall then queuenameid := -1;
  else queuenameid := -2; end if;
  select count(*) filter (where h.result = 20), count(*) filter (where h.result = 20 and h.connecteduserid = swid),
    count(*) filter (where h.result between 11 and 14), count(*) filter (where h.result = 11),
    coalesce(sum(datediff('second', h.connectiontime, coalesce(h.disconnectiontime, getdate()))) filter (where h.result = 20), 0),
    coalesce(sum(datediff('second', h.connectiontime, coalesce(h.disconnectiontime, getdate()))) filter (where h.result = 20 and h.connecteduserid = swid), 0),
    coalesce(sum(datediff('second', h.starttime, h.connectiontime)) filter (where h.result = 20), 0)
  into answeredcalls, ownansweredcalls, missed, verbroken, callingtime, owncallingtime, waitingtime
  from svg_ta_queue h where h.queuenameid = any(qids) and h.starttime >= today;
  select count(*) into ownmissed from svg_ta_usercalls c
  where c.userid = svg_sp_getuserqueuestatistics.userid and not c.isoutgoingcall and not c.wasconnected and c.logdate >= today;
  select s.waiting, s.available, s.servicelevel into waiting, loggedin, servicelevel from svg_fn_qstats(qids, today) s;
end $$;

-- busystatus 0 free, 1 busy, 2 immediately busy; follow = the client's event sequence number
create function svg_sp_updateuserqueuebusystate(userid integer, busystatus integer, follow integer, out result integer)
language plpgsql as $$
#variable_conflict use_variable
begin
  update svg_ta_queuewaitingusers w set
    waitingsince = case when coalesce(w.busystatus, 0) > 0 and busystatus = 0 then getdate() else w.waitingsince end,
    busystatus = svg_sp_updateuserqueuebusystate.busystatus where w.userid = userid;
  update svg_ta_queuemembers m set follow = svg_sp_updateuserqueuebusystate.follow where m.userid = userid;
  result := 0;
end $$;

-- status 3 available, 4 away, 5 do not disturb, 6 SwyxIt! client not available
create function svg_sp_updateuserqueuestatus(userid integer, status integer, numlines integer, extension citext, out result integer)
language plpgsql as $$
#variable_conflict use_variable
begin
  update svg_ta_queuewaitingusers w set state = status,
    numlines = case when svg_sp_updateuserqueuestatus.numlines >= 0 then svg_sp_updateuserqueuestatus.numlines else w.numlines end,
    extension = case when coalesce(svg_sp_updateuserqueuestatus.extension, '') <> '' then svg_sp_updateuserqueuestatus.extension else w.extension end
  where w.userid = userid;
  result := 0;
end $$;

create function svg_sp_updatefromusercalls(userid integer, callid integer, isoutgoingcall boolean, wasconnected boolean,
  discreason integer, starttime timestamp, finishedtime timestamp) returns void language plpgsql as $$
#variable_conflict use_variable
declare rid integer;
begin
  select c.id into rid from svg_ta_usercalls c where c.userid = userid and c.callid = callid order by c.id desc limit 1;
  if rid is null then
    insert into svg_ta_usercalls (userid, callid, isoutgoingcall, wasconnected, discreason, starttime, finishedtime)
      values (userid, callid, isoutgoingcall, wasconnected, discreason, starttime, finishedtime);
  else
    update svg_ta_usercalls c set isoutgoingcall = svg_sp_updatefromusercalls.isoutgoingcall,
      wasconnected = svg_sp_updatefromusercalls.wasconnected, discreason = svg_sp_updatefromusercalls.discreason,
      starttime = svg_sp_updatefromusercalls.starttime, finishedtime = svg_sp_updatefromusercalls.finishedtime where c.id = rid;
  end if;
  if wasconnected and not isoutgoingcall then perform svg_fn_startwrapup(userid, callid, finishedtime); end if;
end $$;

create function svg_sp_insertintousercalls(userid integer, callid integer, isoutgoingcall boolean, wasconnected boolean,
  discreason integer, starttime timestamp, finishedtime timestamp, callextension citext, calledextension citext,
  calledname citext, peersnumber citext, peerspabxusername citext, lcrprefix citext, chargingdetails citext) returns void
language plpgsql as $$
#variable_conflict use_variable
begin
  insert into svg_ta_usercalls (userid, callid, isoutgoingcall, wasconnected, discreason, starttime, finishedtime, callextension,
    calledextension, calledname, peersnumber, peerspabxusername, lcrprefix, chargingdetails)
  values (userid, callid, isoutgoingcall, wasconnected, discreason, starttime, finishedtime, callextension,
    calledextension, calledname, peersnumber, peerspabxusername, lcrprefix, chargingdetails);
  if wasconnected and not isoutgoingcall then perform svg_fn_startwrapup(userid, callid, finishedtime); end if;
end $$;

-- the call (callid, or 0 = newest uncategorised) and its queue's category settings; endmode 1 ends the wrap-up first
create function svg_sp_getcategoriesforcall(userid integer, callid integer, endmode integer, out usercallsid integer,
  out queuenameid integer, out categorizemode integer, out finishedtime timestamp, out calling text, out callingname text,
  out wrapuptime integer, out aftercalltimemode integer, out defaultcategory integer)
language plpgsql as $$
#variable_conflict use_variable
declare cid integer;
begin
  if endmode = 1 then
    update svg_ta_queuewaitingusers w set suspendtime = getdate() where w.userid = userid and w.suspendtime > getdate();
  end if;
  select c.id, c.callid, coalesce(c.finishedtime, getdate()) into usercallsid, cid, finishedtime
  from svg_ta_usercalls c
  where c.userid = userid and not c.isoutgoingcall and c.wasconnected and c.category is null
    and (svg_sp_getcategoriesforcall.callid > 0 and c.callid = svg_sp_getcategoriesforcall.callid
      or svg_sp_getcategoriesforcall.callid <= 0 and c.logdate > getdate() - interval '1 hour')
  order by c.id desc limit 1;
  select h.queuenameid, h.calling, h.callingname, q.categorizemode, q.wrapuptime, q.defaultcategory
    into queuenameid, calling, callingname, categorizemode, wrapuptime, defaultcategory
  from svg_ta_queue h join svg_ta_queuenames q on q.queuenameid = h.queuenameid
  where h.callid = cid order by h.queueid desc limit 1;
  select u.aftercalltimemode into aftercalltimemode from svg_ta_users u where u.userid = svg_sp_getcategoriesforcall.userid;
  usercallsid := coalesce(usercallsid, 0); queuenameid := coalesce(queuenameid, 0);
  categorizemode := case when usercallsid = 0 then 0 else coalesce(categorizemode, 0) end;
  finishedtime := coalesce(finishedtime, getdate()); calling := coalesce(calling, ''); callingname := coalesce(callingname, '');
  wrapuptime := coalesce(wrapuptime, 0); aftercalltimemode := coalesce(aftercalltimemode, 0); defaultcategory := coalesce(defaultcategory, -1);
end $$;

-- incrementplus -1 stop, 1 +30 s, 2 +60 s, other n: +n seconds; from now or from the running end
create function svg_sp_updateuseraftercalltime(userid integer, incrementplus integer, out wrapupsuspendtime timestamp)
language plpgsql as $$
#variable_conflict use_variable
declare secs integer := case incrementplus when 1 then 30 when 2 then 60 else incrementplus end;
begin
  update svg_ta_queuewaitingusers w set suspendtime = case when incrementplus < 0 then getdate()
      else greatest(coalesce(w.suspendtime, getdate()), getdate()) + secs * interval '1 second' end
  where w.userid = userid returning w.suspendtime into wrapupsuspendtime;
  insert into svg_ta_wrapuplogs (userid, action, callid, duration, logtime)
    values (userid, incrementplus, (select max(c.callid) from svg_ta_usercalls c where c.userid = svg_sp_updateuseraftercalltime.userid), greatest(secs, 0), getdate());
  wrapupsuspendtime := coalesce(wrapupsuspendtime, getdate());
end $$;

------------------------------------------------------------------------------------------------
-- Stored procedures: presence from the PBX (VGglobal, service)
------------------------------------------------------------------------------------------------

create function svg_sp_updateuserucstatus(swyxuserid integer, ucstatus integer, frominit boolean, out result integer)
language plpgsql as $$
#variable_conflict use_variable
begin
  update svg_ta_queuewaitingusers w set ucstatus = svg_sp_updateuserucstatus.ucstatus,
    persistentucstatus = case when frominit then svg_sp_updateuserucstatus.ucstatus else w.persistentucstatus end
  where w.userid in (select u.userid from svg_ta_users u where u.swyxuserid = svg_sp_updateuserucstatus.swyxuserid and u.active);
  get diagnostics result = row_count;
end $$;

create function svg_sp_updateuserucloginstatus(swyxuserid integer, ucloginstatus integer, out result integer)
language plpgsql as $$
#variable_conflict use_variable
begin
  update svg_ta_queuewaitingusers w set ucloginstatus = svg_sp_updateuserucloginstatus.ucloginstatus
  where w.userid in (select u.userid from svg_ta_users u where u.swyxuserid = svg_sp_updateuserucloginstatus.swyxuserid and u.active);
  get diagnostics result = row_count;
end $$;

------------------------------------------------------------------------------------------------
-- Stored procedures: supervisor page
------------------------------------------------------------------------------------------------

-- subqueue: JSON fragment (starting with ',') that supervisorvg.get_supervisorinfo splices into its object:
--  ,"queues":[{"queuenameid","queuename","callstrategy","ringtime","wrapuptime","maxwaitingtime","priority",
--     "waiting","longestwaiting","answered","missed","servicelevel","avwaitingtime","avspeakingtime","available","busy",
--     "users":[{agent…,"priority","mode","skilllevel","answeredcalls"}]}],
--   "users":[{agent…}], "warnings":[{"warningid","queuenameid","userid","type","warninglevel","warning_timeout",
--     "parameter","value","logdate"}], "lastwarningid":"n"
--  agent = "userid","swyxuserid","username","name","avatar" (' ' = none),"state" (PBX presence: 1 available,
--  2 busy, 3/0 logged off, 4 away, 5 do not disturb),"busystate","vglogin","swyxlogin","wrapupactive","waitingseconds".
-- Scope: users.supervisor_allqueues 2 = only svg_ta_supervisorqueues, supervisor_allusers <> 1 = only
-- svg_ta_supervisorusers. Warnings: today's, newer than lastwarningid, not dismissed by this supervisor.
create function svg_sp_supervisorinfo(supervisorid integer, lastwarningid integer, out refreshinmilliseconds integer, out subqueue text)
language plpgsql as $$
#variable_conflict use_variable
declare s svg_ta_users; qids integer[]; today timestamp := date_trunc('day', getdate()); j json;
begin
  update svg_ta_users u set supervisor_lastactivity = getdate() where u.userid = supervisorid returning * into s;
  refreshinmilliseconds := greatest(coalesce(s.supervisor_refreshseconds, 5), 1) * 1000;
  select coalesce(array_agg(q.queuenameid order by q.queuename), '{}') into qids from svg_ta_queuenames q
  where q.active and (coalesce(s.supervisor_allqueues, 1) <> 2
    or q.queuenameid in (select sq.queuenameid from svg_ta_supervisorqueues sq where sq.supervisorid = svg_sp_supervisorinfo.supervisorid));
  select json_build_object(
    'queues', coalesce((select json_agg(json_build_object('queuenameid', q.queuenameid::text, 'queuename', q.queuename::text,
        'callstrategy', q.callstrategy::text, 'ringtime', q.ringtime::text, 'wrapuptime', q.wrapuptime::text,
        'maxwaitingtime', q.maxwaitingtime::text, 'priority', q.priority::text,
        'waiting', st.waiting::text, 'longestwaiting', st.longestwaiting::text, 'answered', st.answered::text,
        'missed', st.missed::text, 'servicelevel', st.servicelevel::text, 'avwaitingtime', st.avwaitingtime::text,
        'avspeakingtime', st.avspeakingtime::text, 'available', st.available::text, 'busy', st.busy::text,
        'users', coalesce((select json_agg((svg_fn_agentjson(a)::jsonb || jsonb_build_object('priority', m.priority::text,
              'mode', m.mode::text, 'skilllevel', m.skilllevel::text, 'answeredcalls',
              (select count(*) from svg_ta_queue h where h.queuenameid = q.queuenameid and h.result = 20
                and h.connecteduserid = a.swyxuserid and h.starttime >= today)::text))::json order by a.name)
            from svg_ta_queuemembers m join svg_vw_agents a on a.userid = m.userid
            where m.queuenameid = q.queuenameid and (coalesce(s.supervisor_allusers, 1) = 1
              or a.userid in (select su.userid from svg_ta_supervisorusers su where su.supervisorid = svg_sp_supervisorinfo.supervisorid))), '[]'))
        order by q.queuename)
      from svg_ta_queuenames q cross join lateral svg_fn_qstats(array[q.queuenameid], today) st
      where q.queuenameid = any(qids)), '[]'),
    'users', coalesce((select json_agg(svg_fn_agentjson(a) order by a.name) from svg_vw_agents a
      where coalesce(s.supervisor_allusers, 1) = 1
        or a.userid in (select su.userid from svg_ta_supervisorusers su where su.supervisorid = svg_sp_supervisorinfo.supervisorid)), '[]'),
    'warnings', coalesce((select json_agg(json_build_object('warningid', w.warningid::text, 'queuenameid', coalesce(w.queuenameid, 0)::text,
        'userid', coalesce(w.userid, 0)::text, 'type', w.type::text, 'warninglevel', w.warninglevel::text,
        'warning_timeout', w.warning_timeout::text, 'parameter', w.parameter::text, 'value', w.value::text,
        'logdate', to_char(w.logdate, 'YYYY-MM-DD"T"HH24:MI:SS')) order by w.warningid)
      from svg_ta_warnings w where w.warningid > coalesce(lastwarningid, 0) and w.logdate >= today
        and (coalesce(w.queuenameid, 0) = 0 or w.queuenameid = any(qids))
        and not exists (select 1 from svg_ta_warningbin b where b.warningid = w.warningid and b.supervisorid = svg_sp_supervisorinfo.supervisorid)), '[]'),
    'lastwarningid', greatest(coalesce(lastwarningid, 0), coalesce((select max(w.warningid) from svg_ta_warnings w), 0))::text) into j;
  subqueue := ',' || substr(j::text, 2, length(j::text) - 2);
end $$;

create function svg_sp_insertintowarningbin(warningid integer, supervisorid integer) returns void language sql as $$
  insert into svg_ta_warningbin (warningid, supervisorid) values (warningid, supervisorid) on conflict do nothing $$;

-- fieldnr = position in the column list of the JSON API's queue query (apivg `queues`): 1 queuename, 2 priority,
-- 3 queuecolorfg, 4 queuecolorbg, 5 callstrategy, 6 language, 7 ringtime, 8 forward_nousernumber, 9 maxwaitingtime,
-- 10 maxwaitingtimenumber, 11 wrapuptime, 12 notifycolourokfg, 13 notifycolourokbg, 14 notifycolournotokfg,
-- 15 notifycolournotokbg, 16 active, 17 license, 18 swyxuserid, 19 allowuserstochangepreferences, 20 holdmusic,
-- 21 lastusermode, 22 lastusercallwithinseconds, 23 lastuserwaitforuserseconds, 24 callvalidminseconds.
-- Text fields take varcharvalue, the others intvalue. returnval 0 done, -1 unknown field or queue.
create function svg_sp_updatequeuenames(queuenameid integer, fieldnr integer, varcharvalue citext, intvalue integer, out returnval integer)
language plpgsql as $$
declare cols text[] := array['queuename', 'priority', 'queuecolorfg', 'queuecolorbg', 'callstrategy', 'language', 'ringtime',
  'forward_nousernumber', 'maxwaitingtime', 'maxwaitingtimenumber', 'wrapuptime', 'notifycolourokfg', 'notifycolourokbg',
  'notifycolournotokfg', 'notifycolournotokbg', 'active', 'license', 'swyxuserid', 'allowuserstochangepreferences',
  'holdmusic', 'lastusermode', 'lastusercallwithinseconds', 'lastuserwaitforuserseconds', 'callvalidminseconds'];
  n integer;
begin
  if fieldnr is null or fieldnr < 1 or fieldnr > array_length(cols, 1) then returnval := -1; return; end if;
  if cols[fieldnr] in ('queuename', 'forward_nousernumber', 'maxwaitingtimenumber', 'holdmusic') then
    execute format('update svg_ta_queuenames set %I = $1 where queuenameid = $2', cols[fieldnr]) using coalesce(varcharvalue, ''), queuenameid;
  else
    execute format('update svg_ta_queuenames set %I = $1 where queuenameid = $2', cols[fieldnr]) using coalesce(intvalue, 0), queuenameid;
  end if;
  get diagnostics n = row_count;
  returnval := case when n > 0 then 0 else -1 end;
end $$;

------------------------------------------------------------------------------------------------
-- Stored procedures: wallboard
------------------------------------------------------------------------------------------------

-- figures of the wallboard's queues today; subqueue = JSON fragment read by the wallboard script
-- (VisualGroups/ASP/wallboardvg_aspx.ClientScript.cs): ,"subqueueinfo":[…],"favoriteusers":[…],"activecalls":[…],
-- "subqueuesignature","subusersignature","no_userdetails"
create function svg_sp_wallboardinfo(wallboardid integer, out displayname text, out design integer, out language integer,
  out refreshinseconds integer, out waiting_parameter integer, out agentsbusy_parameter integer,
  out agentsavailable_parameter integer, out avgwaitingtime_parameter integer, out servicelevel_parameter integer,
  out missed_parameter integer, out answered integer, out missed integer, out servicelevel integer, out avwaitingtime integer,
  out avspeakingtime integer, out waiting integer, out longestwaiting integer, out available integer, out busy integer,
  out wallboardtype integer, out authorisation integer, out subqueue text)
language plpgsql stable as $$
#variable_conflict use_variable
declare c svg_ta_wallboardconfigurations; qids integer[]; today timestamp := date_trunc('day', getdate()); j json;
begin
  select * into c from svg_ta_wallboardconfigurations w where w.wallboardid = svg_sp_wallboardinfo.wallboardid;
  displayname := coalesce(nullif(c.displayname, ''), c.wallboardname, '');
  design := coalesce(c.design, 0); language := coalesce(c.language, 0); refreshinseconds := coalesce(c.refreshinseconds, 5);
  waiting_parameter := coalesce(c.waiting_parameter, -9999); agentsbusy_parameter := coalesce(c.agentsbusy_parameter, -9999);
  agentsavailable_parameter := coalesce(c.agentsavailable_parameter, -9999);
  avgwaitingtime_parameter := coalesce(c.avgwaitingtime_parameter, -9999);
  servicelevel_parameter := coalesce(c.servicelevel_parameter, -9999); missed_parameter := coalesce(c.missed_parameter, -9999);
  wallboardtype := coalesce(c.wallboardtype, 0); authorisation := coalesce(c.authorisation, 0);
  select coalesce(array_agg(wq.queuenameid order by wq.sequence, wq.queuenameid), '{}') into qids
  from svg_ta_wallboardqueues wq join svg_ta_queuenames q on q.queuenameid = wq.queuenameid and q.active
  where wq.wallboardid = svg_sp_wallboardinfo.wallboardid;
  select s.answered, s.missed, s.servicelevel, s.avwaitingtime, s.avspeakingtime, s.waiting, s.longestwaiting, s.available, s.busy
    into answered, missed, servicelevel, avwaitingtime, avspeakingtime, waiting, longestwaiting, available, busy
  from svg_fn_qstats(qids, today) s;
  select json_build_object(
    'subqueueinfo', coalesce((select json_agg(json_build_object('queuenameid', q.queuenameid::text, 'queueid', q.queuenameid::text,
        'queuename', q.queuename::text, 'callstrategy', q.callstrategy::text,
        'waiting', st.waiting::text, 'waitingwarning', svg_fn_warnlevel('n', st.waiting, wq.waiting_parameter)::text,
        'answered', st.answered::text, 'missed', st.missed::text, 'missedwarning', svg_fn_warnlevel('n', st.missed, wq.missed_parameter)::text,
        'servicelevel', st.servicelevel::text, 'servicelevelwarning', svg_fn_warnlevel('sl', st.servicelevel, wq.servicelevel_parameter)::text,
        'avwaitingtime', st.avwaitingtime::text, 'avwaitingtimewarning', svg_fn_warnlevel('avw', st.avwaitingtime, wq.avgwaitingtime_parameter)::text,
        'avspeakingtime', st.avspeakingtime::text,
        'userinqueue', coalesce((select json_agg((svg_fn_agentjson(a)::jsonb || jsonb_build_object('priority', m.priority::text,
              'mode', m.mode::text, 'skilllevel', m.skilllevel::text, 'waitingseconds1', a.waitingseconds::text,
              'waitingseconds2', a.waitingseconds::text, 'answeredcalls',
              (select count(*) from svg_ta_queue h where h.queuenameid = q.queuenameid and h.result = 20
                and h.connecteduserid = a.swyxuserid and h.starttime >= today)::text))::json order by a.name)
            from svg_ta_queuemembers m join svg_vw_agents a on a.userid = m.userid where m.queuenameid = q.queuenameid), '[]'))
        order by wq.sequence, q.queuenameid)
      from svg_ta_wallboardqueues wq join svg_ta_queuenames q on q.queuenameid = wq.queuenameid and q.active
        cross join lateral svg_fn_qstats(array[q.queuenameid], today) st
      where wq.wallboardid = svg_sp_wallboardinfo.wallboardid), '[]'),
    'favoriteusers', coalesce((select json_agg((svg_fn_agentjson(a)::jsonb || jsonb_build_object(
          'priority', coalesce((select max(m.priority) from svg_ta_queuemembers m where m.userid = a.userid), 0)::text,
          'queueinuser', coalesce((select jsonb_agg(jsonb_build_object('queuenameid', q.queuenameid::text, 'queuename', q.queuename::text,
              'priority', m.priority::text, 'answeredcalls', (select count(*) from svg_ta_queue h where h.queuenameid = q.queuenameid
                and h.result = 20 and h.connecteduserid = a.swyxuserid and h.starttime >= today)::text) order by q.queuename)
            from svg_ta_queuemembers m join svg_ta_queuenames q on q.queuenameid = m.queuenameid and q.active
            where m.userid = a.userid), '[]'::jsonb)))::json order by wu.sequence, a.name)
      from svg_ta_wallboardusers wu join svg_vw_agents a on a.userid = wu.userid
      where wu.wallboardid = svg_sp_wallboardinfo.wallboardid), '[]'),
    'activecalls', coalesce((select json_agg(json_build_object('queuenameid', x.queuenameid::text, 'swyxuserid', x.connecteduserid::text))
      from svg_ta_queueactual x where x.result = 20 and x.queuenameid = any(qids)), '[]'),
    'subqueuesignature', md5(coalesce((select string_agg(wq.queuenameid || ':' || coalesce((select string_agg(m.userid::text, '.' order by m.userid)
        from svg_ta_queuemembers m join svg_ta_users u on u.userid = m.userid and u.active where m.queuenameid = wq.queuenameid), ''), ';'
        order by wq.sequence, wq.queuenameid)
      from svg_ta_wallboardqueues wq where wq.wallboardid = svg_sp_wallboardinfo.wallboardid), '')),
    'subusersignature', md5(coalesce((select string_agg(wu.userid || ':' || coalesce((select string_agg(m.queuenameid::text, '.' order by m.queuenameid)
        from svg_ta_queuemembers m where m.userid = wu.userid), ''), ';' order by wu.sequence, wu.userid)
      from svg_ta_wallboardusers wu where wu.wallboardid = svg_sp_wallboardinfo.wallboardid), '')),
    'no_userdetails', case when coalesce(c.no_userdetails, false) then '1' else '0' end) into j;
  subqueue := ',' || substr(j::text, 2, length(j::text) - 2);
end $$;

------------------------------------------------------------------------------------------------
-- Stored procedures: warning monitor (service)
------------------------------------------------------------------------------------------------

-- a new warning unless one of the same queue and type with an equal or higher level is younger than warning_timeout
create function svg_sp_insertwarning(queuenameid integer, userid integer, type integer, warninglevel integer,
  warning_timeout integer, parameter integer, value integer, out returnvalue integer) language plpgsql as $$
#variable_conflict use_variable
begin
  if exists (select 1 from svg_ta_warnings w where w.queuenameid = queuenameid and w.type = type
      and w.warninglevel >= warninglevel and w.logdate > getdate() - greatest(coalesce(warning_timeout, 0), 0) * interval '1 second') then
    returnvalue := 0;
  else
    insert into svg_ta_warnings (queuenameid, userid, type, warninglevel, warning_timeout, parameter, value, logdate)
      values (queuenameid, userid, type, warninglevel, warning_timeout, parameter, value, getdate()) returning warningid into returnvalue;
  end if;
end $$;

------------------------------------------------------------------------------------------------
-- Stored procedures: call routing (ecrvg.aspx, called by the PBX call-routing script)
------------------------------------------------------------------------------------------------

-- a caller enters a queue: the call goes into svg_ta_queue and svg_ta_queueactual (same queueid)
create function svg_sp_insertintoqueue(callid integer, queuenameid integer, called citext, priority integer, calling citext,
  result integer, callingname citext, out language integer, out queuerang integer, out holdmusic text, out ringtime integer,
  out queueid integer, out rangmodeannouncement integer, out offercallback integer, out callbackinterval integer,
  out callbackconnectto text, out callbackannouncement text, out welcomevf text, out disconnectafterwelcomevf boolean,
  out rankannouncementvf text, out ca_gap integer, out ra_timeout integer, out agent_by_name integer, out returnval integer)
language plpgsql as $$
#variable_conflict use_variable
declare q svg_ta_queuenames;
begin
  select * into q from svg_ta_queuenames n where n.queuenameid = svg_sp_insertintoqueue.queuenameid;
  language := coalesce(q.language, 1); holdmusic := coalesce(q.holdmusic, ''); ringtime := coalesce(q.ringtime, 20);
  rangmodeannouncement := coalesce(q.rangmodeannouncement, 0); offercallback := coalesce(q.offercallback, 0);
  callbackinterval := coalesce(q.callbackinterval, 0); callbackconnectto := coalesce(q.callbackconnectto, '');
  callbackannouncement := coalesce(q.callbackannouncement, '');
  welcomevf := coalesce(case when svg_fn_isopen(q.queuenameid, getdate()) then q.welcome_vf_opened else q.welcome_vf_closed end, '');
  disconnectafterwelcomevf := coalesce(q.disconnectafterwelcomevf, false); rankannouncementvf := coalesce(q.rankannouncementvf, '');
  ca_gap := coalesce(q.ca_gap, 0); ra_timeout := coalesce(q.ra_timeout, 0); agent_by_name := coalesce(q.agent_by_name, 0);
  queueid := 0; queuerang := 0; returnval := -1;
  if q.queuenameid is null then return; end if;
  -- the same call in another queue before: that one ends
  update svg_ta_queueactual a set result = case when a.result in (0, 1) then 14 else a.result end, endtime = getdate()
    where a.callid = svg_sp_insertintoqueue.callid;
  perform svg_fn_synccall(a.queueid) from svg_ta_queueactual a where a.callid = svg_sp_insertintoqueue.callid;
  delete from svg_ta_queueactual a where a.callid = svg_sp_insertintoqueue.callid;
  -- the row that svg_sp_insertintoqueuename (function 10) registered for this call id is the call's one history row
  update svg_ta_queue h set queuenameid = q.queuenameid, called = called, priority = coalesce(priority, 0), calling = calling,
      result = coalesce(result, 0), callingname = coalesce(callingname, ''), livedate = getdate()
    where h.queueid = (select max(x.queueid) from svg_ta_queue x where x.callid = svg_sp_insertintoqueue.callid and x.endtime is null)
    returning h.queueid into queueid;
  if not found then
    insert into svg_ta_queue (queuenameid, callid, called, priority, starttime, calling, result, callingname, livedate)
      values (q.queuenameid, callid, called, coalesce(priority, 0), getdate(), calling, coalesce(result, 0), coalesce(callingname, ''), getdate())
      returning svg_ta_queue.queueid into queueid;
  end if;
  insert into svg_ta_queueactual select * from svg_ta_queue h where h.queueid = svg_sp_insertintoqueue.queueid;
  select count(*) into queuerang from svg_ta_queueactual a where a.queuenameid = q.queuenameid and a.result in (0, 1)
    and (a.priority > coalesce(priority, 0) or a.priority = coalesce(priority, 0) and a.queueid <= svg_sp_insertintoqueue.queueid);
  returnval := 0;
end $$;

-- a call registered for the queue whose name is the called number / name: a history row only; the call
-- enters the live queue through svg_sp_insertintoqueue (function 0, behind its licence check)
create function svg_sp_insertintoqueuename(callid integer, called citext, priority integer, calling citext, callingname citext,
  result integer, out returnval integer) language plpgsql as $$
#variable_conflict use_variable
declare qid integer;
begin
  select q.queuenameid into qid from svg_ta_queuenames q where q.active and q.queuename = called order by q.queuenameid limit 1;
  if qid is null then returnval := -1; return; end if;
  insert into svg_ta_queue (queuenameid, callid, called, priority, starttime, calling, result, callingname, livedate)
    values (qid, callid, called, coalesce(priority, 0), getdate(), calling, coalesce(result, 0), coalesce(callingname, ''), getdate())
    returning svg_ta_queue.queueid into returnval;
end $$;

-- the call ends (caller hung up, or the call was finished): out of svg_ta_queueactual
create function svg_fn_endcall(cid integer, newresult integer) returns integer language plpgsql as $$
declare a svg_ta_queueactual;
begin
  for a in select * from svg_ta_queueactual x where x.callid = cid loop
    update svg_ta_queueactual x set result = case when x.result in (0, 1) then newresult else x.result end,
      disconnectiontime = coalesce(x.disconnectiontime, getdate()), endtime = getdate() where x.queueid = a.queueid;
    perform svg_fn_synccall(a.queueid);
    if a.result in (0, 1) then perform svg_fn_cancelcall(a.userid, cid); end if;
    delete from svg_ta_queueactual x where x.queueid = a.queueid;
  end loop;
  return 0;
end $$;

create function svg_sp_disconnectfromtel(callid integer, out returnval integer) language sql as
  'select svg_fn_endcall(callid, 11)';
create function svg_sp_callbackfromtel(callid integer, out returnval integer) language sql as
  'select svg_fn_endcall(callid, 10)';

-- the call was answered by PBX user connecteduserid
create function svg_sp_connectfromtelgroupinfo(callid integer, connecteduserid integer, connectedusername citext, out returnval integer)
language plpgsql as $$
#variable_conflict use_variable
declare a svg_ta_queueactual; vguid integer;
begin
  select u.userid into vguid from svg_ta_users u where u.swyxuserid = connecteduserid and u.active order by u.userid limit 1;
  for a in select * from svg_ta_queueactual x where x.callid = svg_sp_connectfromtelgroupinfo.callid loop
    update svg_ta_queueactual x set result = 20, connectiontime = getdate(), connecteduserid = svg_sp_connectfromtelgroupinfo.connecteduserid,
      connectedusername = svg_sp_connectfromtelgroupinfo.connectedusername,
      connecteduseroutsidevggroup = case when exists (select 1 from svg_ta_queuemembers m where m.queuenameid = a.queuenameid
        and m.userid = vguid) then 0 else 1 end
    where x.queueid = a.queueid;
    perform svg_fn_synccall(a.queueid);
    if a.userid is distinct from vguid then perform svg_fn_cancelcall(a.userid, callid); end if;
  end loop;
  returnval := 0;
end $$;

-- the offer was not answered (or rejected): the call waits again; deactivatemode of the next
-- svg_sp_waitforuser may take that user out of the queue
create function svg_fn_reactivate(cid integer) returns integer language plpgsql as $$
declare a svg_ta_queueactual;
begin
  for a in select * from svg_ta_queueactual x where x.callid = cid and x.result in (1, 20) loop
    update svg_ta_queueactual x set result = 0, phone = '', lastuserid = a.userid, userid = null, userrequesttime = null,
      connectiontime = null, connecteduserid = null, connectedusername = null where x.queueid = a.queueid;
    perform svg_fn_synccall(a.queueid);
    perform svg_fn_cancelcall(a.userid, cid);
  end loop;
  return 0;
end $$;
create function svg_sp_reactivatefromtel(callid integer, out returnval integer) language sql as 'select svg_fn_reactivate(callid)';
create function svg_sp_reactivaterejectedfromtel(callid integer, out returnval integer) language sql as 'select svg_fn_reactivate(callid)';

-- whom to ring now. routing 0 = ring phone (empty: nobody free, ask again), 1 no agent -> forward_nousernumber,
-- 2 waiting time exceeded -> maxwaitingtimenumber, 3 closed -> closed_number, 4 too many waiting -> forwardmaxnumberwaiting
create function svg_sp_waitforuser(callid integer, deactivatemode integer, out phone text, out extension text, out waiting integer,
  out routing integer, out ringtime integer, out calling text, out returnval integer) language plpgsql as $$
#variable_conflict use_variable
declare a svg_ta_queueactual; q svg_ta_queuenames; secs integer; nwait integer; ag record;
begin
  phone := ''; extension := ''; waiting := 0; routing := 0; ringtime := 20; calling := ''; returnval := -1;
  select * into a from svg_ta_queueactual x where x.callid = svg_sp_waitforuser.callid order by x.queueid desc limit 1;
  if a.queueid is null then return; end if;
  select * into q from svg_ta_queuenames n where n.queuenameid = a.queuenameid;
  calling := coalesce(a.calling, ''); ringtime := coalesce(q.ringtime, 20); returnval := 0;
  secs := datediff('second', a.starttime, getdate());
  select count(*) into nwait from svg_ta_queueactual x where x.queuenameid = a.queuenameid and x.result in (0, 1);
  select count(*) into waiting from svg_ta_queueactual x where x.queuenameid = a.queuenameid and x.result in (0, 1)
    and (x.priority > a.priority or x.priority = a.priority and x.queueid <= a.queueid);
  if deactivatemode = 1 and a.lastuserid is not null then
    update svg_ta_queuemembers m set priority = 0 where m.queuenameid = a.queuenameid and m.userid = a.lastuserid;
  end if;
  if not svg_fn_isopen(q.queuenameid, getdate()) and coalesce(q.closed_number, '') <> '' then
    routing := 3; phone := q.closed_number;
  elsif q.maxwaitingtime > 0 and secs >= q.maxwaitingtime and coalesce(q.maxwaitingtimenumber, '') <> '' then
    routing := 2; phone := q.maxwaitingtimenumber;
  elsif q.maxnumberwaiting > 0 and waiting > q.maxnumberwaiting and coalesce(q.forwardmaxnumberwaiting, '') <> '' then
    routing := 4; phone := q.forwardmaxnumberwaiting;
  elsif coalesce(q.forward_nousernumber, '') <> '' and not exists (select 1 from svg_ta_queuemembers m
      join svg_vw_agents g on g.userid = m.userid where m.queuenameid = q.queuenameid and m.priority > 0 and g.vglogin = 1) then
    routing := 1; phone := q.forward_nousernumber;
  end if;
  if routing > 0 then
    update svg_ta_queueactual x set result = case routing when 1 then 12 when 2 then 13 else 14 end, phone = svg_sp_waitforuser.phone,
      specialrouting = routing where x.queueid = a.queueid;
    perform svg_fn_synccall(a.queueid);
    return;
  end if;
  if a.result = 1 then  -- still being offered
    select g.phone into phone from svg_vw_agents g where g.userid = a.userid;
    phone := coalesce(case when q.agent_by_name = 1 then (select u.name from svg_ta_users u where u.userid = a.userid) else phone end, '');
    extension := phone; return;
  end if;
  if q.callstrategy = 5 then
    phone := 'VisualGroups parallel ' || q.queuenameid; extension := phone; return;
  end if;
  select g.userid, g.phone, g.name into ag
  from svg_ta_queuemembers m join svg_vw_agents g on g.userid = m.userid
    left join svg_ta_queuewaitingusers w on w.userid = m.userid
  where m.queuenameid = q.queuenameid and m.priority > 0 and g.vglogin = 1 and g.busy = 0 and g.wrapup = 0
    and (g.state not in (4, 5, 6) or (q.ignore_away and g.state = 4))
    and (g.ucstatus not in (2, 4, 5) or (q.ignore_away and g.ucstatus = 4))
    and not exists (select 1 from svg_ta_queueactual o where o.userid = m.userid and o.result = 1)
    and (q.callstrategy = 4 or svg_fn_criteria(m.mode, nwait, secs))
  order by case when q.callstrategy = 4 then 0 else m.mode % 100 / 2 end,
    case when q.callstrategy = 4 then 0 else greatest(m.mode / 100, 1) end,
    m.priority, case when q.callstrategy = 4 then m.skilllevel else 0 end,
    (m.userid = a.lastuserid) nulls first, w.waitingsince nulls first, m.userid
  limit 1;
  if not found then return; end if;
  extension := coalesce(ag.phone, '');
  phone := case when q.agent_by_name = 1 then coalesce(ag.name, '') else extension end;
  update svg_ta_queueactual x set result = 1, phone = svg_sp_waitforuser.phone, userid = ag.userid,
    connectiontry = x.connectiontry + 1 where x.queueid = a.queueid;
  perform svg_fn_synccall(a.queueid);
end $$;

-- a targeted transfer to wantedphone
create function svg_sp_maketb(callid integer, called citext, calling citext, wantedphone citext, out returnval integer)
language plpgsql as $$
#variable_conflict use_variable
declare a svg_ta_queueactual;
begin
  for a in select * from svg_ta_queueactual x where x.callid = svg_sp_maketb.callid loop
    update svg_ta_queueactual x set phone = wantedphone, specialrouting = 5 where x.queueid = a.queueid;
    perform svg_fn_synccall(a.queueid);
  end loop;
  returnval := 0;
end $$;

-- the PBX user name of the agent that picked this call from his visible queue ('' = none); handed out once
create function svg_sp_anyqueueclientrequests(callid integer, out swyxname text) language plpgsql as $$
#variable_conflict use_variable
declare a svg_ta_queueactual;
begin
  select * into a from svg_ta_queueactual x where x.callid = svg_sp_anyqueueclientrequests.callid
    and x.userrequesttime is not null and x.userid is not null order by x.queueid desc limit 1;
  swyxname := coalesce((select u.name from svg_ta_users u where u.userid = a.userid), '');
  if a.queueid is not null then
    update svg_ta_queueactual x set userrequesttime = null where x.queueid = a.queueid;
    perform svg_fn_synccall(a.queueid);
  end if;
end $$;

-- the newest record of a call: live if there is one, else history
create function svg_fn_updatecall(cid integer, newcid integer, calling_ citext, callingname_ citext, connid integer, connname citext)
returns integer language plpgsql as $$
declare qid integer;
begin
  select coalesce((select max(queueid) from svg_ta_queueactual where callid = cid), (select max(queueid) from svg_ta_queue where callid = cid)) into qid;
  update svg_ta_queueactual set callid = coalesce(newcid, callid), calling = coalesce(calling_, calling),
    callingname = coalesce(callingname_, callingname), connecteduserid = coalesce(connid, connecteduserid),
    connectedusername = coalesce(connname, connectedusername) where queueid = qid;
  update svg_ta_queue set callid = coalesce(newcid, callid), calling = coalesce(calling_, calling),
    callingname = coalesce(callingname_, callingname), connecteduserid = coalesce(connid, connecteduserid),
    connectedusername = coalesce(connname, connectedusername) where queueid = qid;
  return 0;
end $$;

create function svg_sp_updateconnectedinfo(callid integer, connecteduserid integer, connectedusername citext, out returnval integer)
language sql as 'select svg_fn_updatecall(callid, null, null, null, connecteduserid, connectedusername)';
create function svg_sp_updatecallerinfo(callid integer, calling citext, callingpartyname citext, out returnval integer)
language sql as 'select svg_fn_updatecall(callid, null, calling, callingpartyname, null, null)';
create function svg_sp_updatecallerinfoandcallid(callid integer, newcallid integer, calling citext, callingpartyname citext, out returnval integer)
language sql as 'select svg_fn_updatecall(callid, nullif(newcallid, 0), calling, callingpartyname, null, null)';

-- server-side agent call log (after ECR functions 1, 2, 3 (13 rejected), 12)
create function svg_sp_insertintousercallsfromserver(swyxuserid integer, callid integer, queuenameid integer, wasconnected boolean,
  duration integer, connectedusername citext, phone citext, "function" integer) returns void language plpgsql as $$
#variable_conflict use_variable
declare uid integer; rid integer;
begin
  select u.userid into uid from svg_ta_users u where u.swyxuserid = svg_sp_insertintousercallsfromserver.swyxuserid and u.active
    and svg_sp_insertintousercallsfromserver.swyxuserid > 0 order by u.userid limit 1;
  if uid is null then
    select coalesce(h.userid, h.lastuserid) into uid from svg_ta_queue h where h.callid = svg_sp_insertintousercallsfromserver.callid
      order by h.queueid desc limit 1;
  end if;
  if uid is null then return; end if;
  select c.id into rid from svg_ta_usercalls c where c.userid = uid and c.callid = svg_sp_insertintousercallsfromserver.callid
    order by c.id desc limit 1;
  if rid is null then
    insert into svg_ta_usercalls (userid, callid, isoutgoingcall, wasconnected, discreason, starttime, finishedtime, calledextension, calledname)
      values (uid, callid, false, coalesce(wasconnected, false), "function", getdate() - greatest(coalesce(duration, 0), 0) * interval '1 second',
        getdate(), phone, connectedusername);
  else
    update svg_ta_usercalls c set wasconnected = c.wasconnected or coalesce(svg_sp_insertintousercallsfromserver.wasconnected, false),
      discreason = "function", finishedtime = getdate() where c.id = rid;
  end if;
  if wasconnected and "function" = 1 then perform svg_fn_startwrapup(uid, callid, getdate()); end if;
end $$;

------------------------------------------------------------------------------------------------
-- Stored procedure: PDF report data (reporting service, create_data / create_pdfs)
------------------------------------------------------------------------------------------------

create function svg_fn_mmss(secs numeric) returns text language sql immutable as
  $$ select (coalesce(round(secs), 0)::int / 60)::text || ':' || lpad((coalesce(round(secs), 0)::int % 60)::text, 2, '0') $$;
create function svg_fn_hmmss(secs numeric) returns text language sql immutable as
  $$ select (coalesce(round(secs), 0)::int / 3600)::text || ':' || lpad((coalesce(round(secs), 0)::int / 60 % 60)::text, 2, '0')
     || ':' || lpad((coalesce(round(secs), 0)::int % 60)::text, 2, '0') $$;

-- queue figures of the calls that started in [t0, t1), optionally only between the times of day s0 and s1
create function svg_fn_rfig(qids integer[], t0 timestamp, t1 timestamp, s0 time default null, s1 time default null)
returns table (calls text, answered text, missed text, servicelevel text, avwaitingtime text, avtalktime text)
language sql stable as $$
  select count(*)::text, count(*) filter (where result = 20)::text, count(*) filter (where result between 11 and 14)::text,
    (case when count(*) filter (where result = 20 or result between 11 and 14) = 0 then 100
      else count(*) filter (where result = 20) * 100 / count(*) filter (where result = 20 or result between 11 and 14) end)::text || ' %',
    svg_fn_mmss(avg(datediff('second', starttime, connectiontime)) filter (where result = 20)),
    svg_fn_mmss(avg(datediff('second', connectiontime, coalesce(disconnectiontime, endtime, getdate()))) filter (where result = 20))
  from svg_ta_queue
  where queuenameid = any(qids) and starttime >= t0 and starttime < t1
    and (s0 is null or (starttime::time >= s0 and (starttime::time < s1 or s1 = '00:00'))) $$;

-- The rows create_data reads (row 0 = column titles), per report type:
--  1 overview: int queuenameid + 8 texts; one row per queue, last row = totals (col 2 "0" = no calls)
--  2 per time slot of @interval minutes within the office hours, 3 per day (the PDF drops its last column),
--  4 per agent, 5 missed calls (row 0 col 6 = their number), 6 call categories (3 columns)
-- Types 2-6 have 8 text columns, col 7 "EMPTY" = a 7-column table. Titles are svg(n) tags of the service's report texts.
create function svg_fn_pdfreport1(qids integer[], t0 timestamp, t1 timestamp)
returns table (c0 integer, c1 text, c2 text, c3 text, c4 text, c5 text, c6 text, c7 text, c8 text) language sql stable as $$
  select c0, c1, c2, c3, c4, c5, c6, c7, c8 from (
    select 0 ord, ''::text nm, 0 c0, 'svg(12)' c1, 'svg(13)' c2, 'svg(14)' c3, 'svg(63)' c4, 'svg(51)' c5,
      'svg(17)' c6, 'svg(56)' c7, 'EMPTY' c8
    union all
    select 1, q.queuename, q.queuenameid, q.queuename::text, f.calls, f.answered, f.missed, f.servicelevel, f.avwaitingtime, f.avtalktime, ''
      from svg_ta_queuenames q cross join lateral svg_fn_rfig(array[q.queuenameid], t0, t1) f where q.queuenameid = any(qids)
    union all
    select 2, '', 0, 'Total', f.calls, f.answered, f.missed, f.servicelevel, f.avwaitingtime, f.avtalktime, '' from svg_fn_rfig(qids, t0, t1) f
  ) r order by ord, nm, c0 $$;

create function svg_fn_pdfreport(reporttype integer, qids integer[], t0 timestamp, t1 timestamp, iv integer, o0 integer, o1 integer)
returns table (c0 text, c1 text, c2 text, c3 text, c4 text, c5 text, c6 text, c7 text) language sql stable as $$
  select c0, c1, c2, c3, c4, c5, c6, c7 from (
    select 0 ord, '' k, 'svg(21)' c0, 'svg(13)' c1, 'svg(14)' c2, 'svg(63)' c3, 'svg(51)' c4, 'svg(17)' c5, 'svg(56)' c6, 'EMPTY' c7
      where reporttype = 2
    union all
    select 1, lpad(m::text, 5, '0'), to_char(make_time(m / 60, m % 60, 0), 'HH24:MI') || ' - ' || to_char(make_time(least(m + iv, o1) / 60 % 24, least(m + iv, o1) % 60, 0), 'HH24:MI'),
      f.calls, f.answered, f.missed, f.servicelevel, f.avwaitingtime, f.avtalktime, ''
      from generate_series(o0, o1 - 1, iv) m
      cross join lateral svg_fn_rfig(qids, t0, t1, make_time(m / 60, m % 60, 0), make_time(least(m + iv, o1) / 60 % 24, least(m + iv, o1) % 60, 0)) f
      where reporttype = 2
    union all
    select 0, '', 'svg(59)', 'svg(13)', 'svg(14)', 'svg(63)', 'svg(51)', 'svg(17)', 'svg(56)', 'EMPTY' where reporttype = 3
    union all
    select 1, to_char(d.d, 'YYYYMMDD'), to_char(d.d, 'DD-MM-YYYY'), f.calls, f.answered, f.missed, f.servicelevel, f.avwaitingtime, f.avtalktime, ''
      from (select distinct h.starttime::date d from svg_ta_queue h where h.queuenameid = any(qids) and h.starttime >= t0 and h.starttime < t1) d
      cross join lateral svg_fn_rfig(qids, greatest(t0, d.d), least(t1, d.d + 1)) f
      where reporttype = 3
    union all
    select 0, '', 'svg(23)', 'svg(13)', 'svg(14)', 'svg(15)', 'svg(46)', 'svg(56)', 'svg(45)', 'EMPTY' where reporttype = 4
    union all
    select 1, lower(u.name), u.name::text, greatest(a.answered, c.offered)::text, a.answered::text, c.missed::text, svg_fn_hmmss(a.talk),
      svg_fn_mmss(case when a.answered > 0 then a.talk / a.answered else 0 end), svg_fn_hmmss(l.secs), ''
    from svg_ta_users u
      cross join lateral (select count(*) answered, coalesce(sum(datediff('second', h.connectiontime, coalesce(h.disconnectiontime, h.endtime, getdate()))), 0) talk
        from svg_ta_queue h where h.result = 20 and h.connecteduserid = u.swyxuserid and h.queuenameid = any(qids)
          and h.starttime >= t0 and h.starttime < t1) a
      cross join lateral (select count(*) offered, count(*) filter (where not x.wasconnected) missed from svg_ta_usercalls x
        where x.userid = u.userid and not x.isoutgoingcall and x.logdate >= t0 and x.logdate < t1
          and exists (select 1 from svg_ta_queue h where h.callid = x.callid and h.queuenameid = any(qids))) c
      cross join lateral (select coalesce(sum(datediff('second', greatest(g.login, t0), least(coalesce(g.logout, getdate()), t1))), 0) secs
        from svg_ta_userslog g where g.userid = u.userid and g.queuenameid = any(qids) and g.login < t1 and coalesce(g.logout, getdate()) > t0) l
    where reporttype = 4 and (a.answered > 0 or c.offered > 0 or l.secs > 0)
    union all
    select 0, '', 'svg(22)', 'Caller', 'svg(55)', '', '', '',
      (select count(*) from svg_ta_queue h where h.queuenameid = any(qids) and h.result between 11 and 14 and h.starttime >= t0 and h.starttime < t1)::text, 'EMPTY'
      where reporttype = 5
    union all
    select 1, to_char(h.starttime, 'YYYYMMDDHH24MISSMS'), to_char(h.starttime, 'DD-MM HH24:MI'), coalesce(nullif(h.callingname, ''), h.calling, '')::text,
      svg_fn_mmss(datediff('second', h.starttime, coalesce(h.disconnectiontime, h.endtime, h.starttime))), '', '', '', '', ''
    from svg_ta_queue h where reporttype = 5 and h.queuenameid = any(qids) and h.result between 11 and 14 and h.starttime >= t0 and h.starttime < t1
    union all
    select 0, '', 'svg(47)', 'svg(13)', 'svg(58)', '', '', '', '', 'EMPTY' where reporttype = 6
    union all
    select 1, lower(k.name), k.name::text, count(*)::text, round(count(*) * 100 / sum(count(*)) over ())::int::text || ' %', '', '', '', '', ''
    from svg_ta_usercalls x join svg_ta_callcategories k on k.callcategoryid = x.category
    where reporttype = 6 and x.logdate >= t0 and x.logdate < t1
      and exists (select 1 from svg_ta_queue h where h.callid = x.callid and h.queuenameid = any(qids))
    group by k.callcategoryid, k.name
  ) r order by ord, k $$;

-- @queuenameid -1 = the report's queues (svg_ta_reportqueues; all active queues when it has none).
-- The columns differ per type (type 1 starts with an int), so the rows come through a cursor: the function
-- opens the WITH HOLD cursor "svg_sp_queuepdfreport" and returns its name (one refcursor column); the TDS
-- stand-in sends `fetch all from "<name>"` as the result set and closes it.
create function svg_sp_queuepdfreport(reporttype integer, frequencytype integer, "interval" integer,
  startdatetime_report timestamp, enddatetime_report timestamp, starttime_officehours timestamp, endtime_officehours timestamp,
  queuenameid integer, reportid integer, "language" integer) returns refcursor language plpgsql as $$
#variable_conflict use_variable
declare qids integer[];
  t0 timestamp := startdatetime_report; t1 timestamp := enddatetime_report + interval '1 millisecond';
  iv integer := case when coalesce("interval", 0) > 0 then "interval" else 60 end;
  o0 integer := coalesce(extract(hour from starttime_officehours) * 60 + extract(minute from starttime_officehours), 0);
  o1 integer := coalesce(extract(hour from endtime_officehours) * 60 + extract(minute from endtime_officehours), 0);
begin
  if queuenameid > 0 then qids := array[queuenameid];
  else
    select array_agg(r.queuenameid) into qids from svg_ta_reportqueues r join svg_ta_queuenames q on q.queuenameid = r.queuenameid
      where r.reportid = svg_sp_queuepdfreport.reportid;
    if qids is null then select coalesce(array_agg(q.queuenameid), '{}') into qids from svg_ta_queuenames q where q.active; end if;
  end if;
  if o1 <= o0 then o0 := 0; o1 := 1440; end if;
  if exists (select 1 from pg_cursors where name = 'svg_sp_queuepdfreport') then execute 'close svg_sp_queuepdfreport'; end if;
  if reporttype = 1 then
    execute format('declare svg_sp_queuepdfreport cursor with hold for select * from svg_fn_pdfreport1(%L, %L, %L)', qids, t0, t1);
  else
    execute format('declare svg_sp_queuepdfreport cursor with hold for select * from svg_fn_pdfreport(%L, %L, %L, %L, %L, %L, %L)',
      reporttype, qids, t0, t1, iv, o0, o1);
  end if;
  return 'svg_sp_queuepdfreport';
end $$;
