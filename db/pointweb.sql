-- PointWeb's database, with sample rows.
create database dbo character set utf8mb4;
use dbo;
create user pointweb@'127.0.0.1' identified by 'pointweb';
grant all on dbo.* to pointweb@'127.0.0.1';

create table POS_storedat (NO_STORE varchar(10) primary key, NM_STORE varchar(40));
create table SYS_user (USER_ID varchar(20) primary key, NO_STORE varchar(10), NO_STORE_HQ varchar(10));
create table SYS_usermenu (USER_ID varchar(20), MENU_ID varchar(40), primary key (USER_ID, MENU_ID));
create table POS_ecrdat (ECR_FLOOR varchar(10), ECR_NO varchar(10) primary key);
create table POS_poskey (COMCODE varchar(10), ECR_NO varchar(10), BTNNAME varchar(20), KEY_TYPE varchar(2), KEY_FUN smallint,
  KEY_STATE int, KEY_DATA1 varchar(20), KEY_MODE varchar(40), primary key (ECR_NO, BTNNAME));
create table NEWPOS_POSKEY like POS_poskey;
create table SYS_keytype (CODE_ID varchar(2) primary key, CODE_TEXT varchar(20));
create table POS_keyfunc (FUNCODE smallint primary key, FUNDESC varchar(40));
create table SYS_ONOFF (CODE_ID int primary key, CODE_TEXT varchar(10));
create table POS_Posplu (PLU_ID varchar(20) primary key, ITEM_NAME varchar(40));
create table STK_CLASS (CLASS_NO varchar(10) primary key, CLASS_NAME varchar(40));

insert into POS_storedat values ('HQ', '總部'), ('S001', '台北店'), ('S002', '台中店');
insert into SYS_user values ('STORE1', 'S001', null), ('HQ1', null, 'HQ'), ('GUEST', 'S002', null);
insert into SYS_usermenu values ('STORE1', 'ECR_PosKeySetup'), ('HQ1', 'ECR_PosKeySetup'), ('GUEST', 'Report');
insert into POS_ecrdat values ('S001', 'E101'), ('S001', 'E102'), ('S002', 'E201');
insert into POS_poskey values ('S001', 'E101', 'K01', 'F', 1, 1, '', '現金'), ('S001', 'E101', 'K02', 'P', -1, 0, '1001', '可樂'),
  ('S001', 'E101', 'K03', 'U', -1, 1, 'UNDEFINED', '未定義'), ('S002', 'E201', 'K01', 'S', 3, 1, '', '小計');
insert into SYS_keytype values ('U', '未定義'), ('F', '功能鍵'), ('S', '特殊鍵'), ('P', '商品鍵'), ('C', '類別鍵');
insert into POS_keyfunc values (-1, '無'), (1, '現金'), (2, '信用卡'), (3, '小計');
insert into SYS_ONOFF values (1, '開'), (0, '關');
insert into POS_Posplu values ('1001', '可樂'), ('1002', '咖啡');
insert into STK_CLASS values ('01', '飲料'), ('02', '零食');
