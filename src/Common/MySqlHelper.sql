-- MySqlHelper 的数据库 (MariaDB/MySQL): the tables JSMain.FastSendFaces.cs names (custom faces, recent
-- image-text links, System_Config) and frm_notify's Chat_Notify. Loaded as root by .ci/run; the
-- connection string is Res.Editon.MySqlConnectionString.
CREATE DATABASE IF NOT EXISTS landatix CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'landatix'@'127.0.0.1' IDENTIFIED BY 'landatix';
GRANT ALL PRIVILEGES ON landatix.* TO 'landatix'@'127.0.0.1';
USE landatix;

CREATE TABLE IF NOT EXISTS Chat_CustomFace (
  ID varchar(64) NOT NULL PRIMARY KEY,
  ImgAddress varchar(500),
  Sender int NOT NULL,
  AddTime datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS Chat_RecentlyImgTxtLink (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  img1URL varchar(500),
  img1Title varchar(200),
  img1Link varchar(500),
  img2URL varchar(500),
  img2Title varchar(200),
  img2Link varchar(500),
  Sender int NOT NULL,
  CreateDate datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- 通知中心 (frm_notify): the notifications of an account, Data their JSON
CREATE TABLE IF NOT EXISTS Chat_Notify (
  Sender int NOT NULL,
  ID varchar(64) NOT NULL,
  Data text NOT NULL,
  IsRead int NOT NULL DEFAULT 0,
  PRIMARY KEY (Sender, ID)
);

-- 服务器地址: the server stand-in on this machine
CREATE TABLE IF NOT EXISTS System_Config (
  ServerURL varchar(200) NOT NULL PRIMARY KEY
);
DELETE FROM System_Config;
INSERT INTO System_Config (ServerURL) VALUES ('http://127.0.0.1:8080');
