-- The device software database that TransferDataService (001) reads with Provider postgresql (AttendanceType 2): one
-- table of punches. build/mariadb.sh creates the database attendance in the PostgreSQL cluster of the SQL Server
-- replacement (127.0.0.1:5433) and runs this script into it. The service's settings name the table and its columns
-- (TableName checkinout, EmpCol userid, MachinNoCol sensorid, MyDateCol checktime, InOutCol checktype; checktype 0 in,
-- 1 out; the service takes the time of day from MyDateCol).
DO $$ BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'attendance') THEN
    CREATE ROLE attendance LOGIN PASSWORD 'attendance';
  END IF;
END $$;
CREATE TABLE checkinout (
  id serial PRIMARY KEY,
  userid varchar(20) NOT NULL,
  checktime timestamp NOT NULL,
  checktype varchar(5) NOT NULL,
  sensorid varchar(20) NOT NULL
);
GRANT SELECT, INSERT, DELETE ON checkinout TO attendance;
GRANT USAGE ON SEQUENCE checkinout_id_seq TO attendance;
