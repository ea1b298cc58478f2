-- The device software database that TransferDataService (001) reads with Provider mysql (AttendanceType 2): one table of
-- punches. build/mariadb.sh runs this script into MariaDB (127.0.0.1:3307) when it creates its data folder.
-- The service's settings name the table and its columns (TableName checkinout, EmpCol userid, MachinNoCol sensorid,
-- MyDateCol checktime, LogTimeCol checktime, InOutCol checktype; checktype 0 in, 1 out).
CREATE DATABASE IF NOT EXISTS attendance CHARACTER SET utf8mb4;
USE attendance;
CREATE TABLE IF NOT EXISTS checkinout (
  id INT AUTO_INCREMENT PRIMARY KEY,
  userid INT NOT NULL,
  checktime DATETIME NOT NULL,
  checktype VARCHAR(5) NOT NULL,
  sensorid VARCHAR(20) NOT NULL
);
CREATE USER IF NOT EXISTS 'attendance'@'127.0.0.1' IDENTIFIED BY 'attendance';
GRANT SELECT, INSERT, DELETE ON attendance.* TO 'attendance'@'127.0.0.1';
