-- Stand-in for the company's employee database, an outside system that the program only reads
-- (attached as "employees" from the path in ..\EMPLOYEE_DB_Location.txt). A handful of sample employees.
-- Create it in the program's working folder with:  sqlite3 EmployeeDB < employees.sql
CREATE TABLE Employees (
    emp          INTEGER,
    name         TEXT,
    department   TEXT,
    category     TEXT,     -- 'Bar' / 'Mgt'
    designation  TEXT,
    joindate     TEXT,     -- 'yyyy-MM-dd'
    lastpromoted TEXT,
    birthdate    TEXT,     -- 'yyyy-MM-dd'
    inactivedate TEXT      -- NULL = active employee
);

INSERT INTO Employees VALUES
    (1001, 'Alice Admin',    'Administration', 'Mgt', 'HR Manager',       '2010-01-04', '2015-07-01', '1980-05-12', NULL),
    (1002, 'Bob Baker',      'Administration', 'Mgt', 'Office Manager',   '2012-03-15', NULL,         '1984-09-30', NULL),
    (1003, 'Carol Clark',    'Administration', 'Bar', 'Clerk',            '2019-06-01', NULL,         '1995-02-17', NULL),
    (2001, 'David Dunn',     'Operations',     'Mgt', 'Operations Head',  '2008-11-10', '2016-01-01', '1978-12-03', NULL),
    (2002, 'Emma Evans',     'Operations',     'Bar', 'Operator',         '2020-02-03', NULL,         '1997-07-21', NULL),
    (2003, 'Frank Fisher',   'Operations',     'Bar', 'Operator',         '2021-08-16', NULL,         '1999-04-08', NULL);
