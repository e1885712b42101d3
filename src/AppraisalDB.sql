-- The program's main database "AppraisalDB": every table and column its SQL uses, and the rows it assumes exist.
-- Create it in the program's working folder with:  sqlite3 AppraisalDB < AppraisalDB.sql
-- Column types matter for System.Data.SQLite: a declared type of INT maps to Int32
-- (DataRow.Field<int>(...) works), INTEGER maps to Int64, TEXT maps to String.
-- Foreign keys are only enforced where the code runs "PRAGMA foreign_keys=ON"
-- (deletes of forms / session); they are declared so those deletes cascade.

-- Login accounts.  access: 1 = employee (Menu), 3 = admin, 4 = super admin (Admin window).
CREATE TABLE accounts (
    emp      TEXT,      -- employee number, inserted quoted (UI/CreateAccount.xaml.cs:71)
    username TEXT,
    email    TEXT,
    access   INTEGER,   -- Convert.ToInt32(dr["access"]) (login.xaml.cs:67)
    password TEXT       -- Encryption.Encrypt(...) Base64 text
);

-- One row per login window / session on a PC.
CREATE TABLE loginfo (
    logid  INTEGER PRIMARY KEY,  -- never inserted, read via "order by logid desc" (Menu.xaml.cs:49)
    pcname TEXT,
    emp    TEXT,
    login  TEXT,                 -- 'yyyy-MM-dd HH:mm:ss'
    logout TEXT                  -- 'yyyy-MM-dd HH:mm:ss'
);

-- Appraisal rounds.  sessionid 1 is a reserved pseudo-session for confirmation forms.
-- AUTOINCREMENT is required: EditAppraisal.xaml.cs:68 updates sqlite_sequence for 'session'.
-- Column order matters: "select * from session" reads dr[0]=sessionid, dr[1]=name.
CREATE TABLE session (
    sessionid INTEGER PRIMARY KEY AUTOINCREMENT,
    name      TEXT,
    purpose   TEXT,
    datestart TEXT,   -- 'yy-MM-dd'
    dateend   TEXT    -- 'yy-MM-dd'
);

-- Form types (1..10 are used by the code).
CREATE TABLE formtypes (
    type INTEGER PRIMARY KEY,
    name TEXT
);

-- Appraisal groups.  Column order matters: "select * from groupids" reads rdr[0]=groupid, rdr[1]=name.
CREATE TABLE groupids (
    groupid    INTEGER PRIMARY KEY,
    name       TEXT,
    appraiser1 TEXT,   -- default appraiser emp numbers, read by CreatePerformance.xaml.cs:107-128
    appraiser2 TEXT,
    appraiser3 TEXT,
    appraiser4 TEXT
);

-- Standing appraiser assignment per appraisee (admin "Appraiser Assignment" page).
-- appraisee must be UNIQUE: the code uses "on conflict(appraisee) do update".
CREATE TABLE appraisersassignment (
    appraisee  INTEGER UNIQUE,
    appraiser1 TEXT,
    appraiser2 TEXT,
    appraiser3 TEXT,
    appraiser4 TEXT,
    appraiser5 TEXT,
    type       INTEGER,  -- formtypes.type
    groupid    INTEGER   -- groupids.groupid
);

-- One appraisal form per appraisee per session.
CREATE TABLE forms (
    formid     INTEGER PRIMARY KEY,  -- never inserted; newest read by "order by formid desc limit 1"
    emp        INTEGER,
    type       INTEGER,
    purpose    TEXT,
    sessionid  INTEGER REFERENCES session(sessionid) ON DELETE CASCADE,
    groupid    INTEGER,
    groupname  TEXT,
    duedate    TEXT,    -- 'yy-MM-dd' (ParseExact "yy-MM-dd")
    ABS  REAL, HLP REAL, IA REAL, MED REAL, NPL REAL,
    UGL  REAL, UGUL REAL, LATE REAL, SLU REAL,
    finalgrade TEXT     -- Encryption.Encrypt(grade)
);

-- One row per appraiser (level 1..5) of a form.
CREATE TABLE appraiser (
    formid         INTEGER REFERENCES forms(formid) ON DELETE CASCADE,
    name           TEXT,
    status         TEXT DEFAULT 'Not Done', -- 'Not Done','Saved','Completed','Submitted'; two inserts omit it
    level          INTEGER,
    appraiseremp   TEXT,
    total          TEXT,   -- DataEncrypt text
    percentage     TEXT,
    rating         TEXT,
    comments       TEXT,
    recommendation TEXT
);

-- Multiple-choice answers.  Column order matters ("select *" reads [2]=question, [3]=data).
-- question must be declared INT (Field<int>("Question")).  The UNIQUE ... ON CONFLICT REPLACE
-- is inferred: every save re-inserts all rows without deleting the old ones.
CREATE TABLE shortendeddata (
    formid       INTEGER REFERENCES forms(formid) ON DELETE CASCADE,
    appraiser    TEXT,
    question     INT,
    data         TEXT,
    appraiseremp TEXT,
    UNIQUE (formid, question, appraiseremp) ON CONFLICT REPLACE
);

-- Open-ended answers.  Column order matters ("select *" reads [1]=section, [2]=question, [3]=data).
-- section and question must be declared INT (Field<int>), appraiseremp TEXT (Field<string>).
CREATE TABLE openendeddata (
    formid       INTEGER REFERENCES forms(formid) ON DELETE CASCADE,
    section      INT,
    question     INT,
    data         TEXT,
    appraiseremp TEXT,
    UNIQUE (formid, section, question, appraiseremp) ON CONFLICT REPLACE
);

-- User feedback / admin inbox.  row, date and status are never inserted by the code.
CREATE TABLE feedback (
    row     INTEGER PRIMARY KEY,
    emp     TEXT,
    content TEXT,
    date    TEXT DEFAULT (datetime('now','localtime')),
    status  INTEGER DEFAULT 0   -- 0 = unread, 1 = read
);

-- Seed rows the code assumes exist.
-- Session 1 holds every confirmation / promotion form (CreateConfirmation, Confirmation, FormSettings).
INSERT INTO session (sessionid, name, purpose) VALUES (1, 'Confirmation', 'Confirmation');

-- 1-4 performance forms, 5-8 confirmation of employment, 9-10 confirmation of promotion (Recommendation.xaml.cs).
INSERT INTO formtypes (type, name) VALUES
    (1, 'Form 1'), (2, 'Form 2'), (3, 'Form 3'), (4, 'Form 4'),
    (5, 'Confirmation of Employment 1'), (6, 'Confirmation of Employment 2'),
    (7, 'Confirmation of Employment 3'), (8, 'Confirmation of Employment 4'),
    (9, 'Confirmation of Promotion 1'), (10, 'Confirmation of Promotion 2');

-- Nothing in the program creates groups.
INSERT INTO groupids (groupid, name) VALUES (1, 'Group 1'), (2, 'Group 2');

-- The first admin (access 4): username admin, password 123, stored as Encryption.Encrypt("123", Encryption.pass).
INSERT INTO accounts (emp, username, email, access, password) VALUES
    ('1001', 'admin', NULL, 4, 'Kms5gtBMpNIN1t/rpk2XYOAuS6cX+lP6p+hGZ4NR2mdJWXutDkZpcTBVQdlC/yfntbamTBWv1qGI4LAeQEdkCwzK65uHn4QsajKzr+JnAAmv7I/xvKWfaFvWgczo0VIF');
