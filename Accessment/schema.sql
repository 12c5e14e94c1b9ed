-- Store assessment (Accessment): the tables and columns the Service.aspx jobs read and
-- write, the sequences the code takes numbers from, and seed rows to run every job.
-- MariaDB in sql_mode=ORACLE (varchar2, number, date = datetime), loaded by scripts/db.sh.

-- Users, roles, permits, data-permission rules and saved conditions (Login)
create table EB_USERINFO (
  STR_USER_CODE varchar2(40) primary key,
  STR_MALL_CODE varchar2(40),
  STR_LOGIN_NAME varchar2(100),
  STR_LOGIN_PWD varchar2(100),
  EB_CREATE_DATETIME date,
  EB_LASTMODIFY_DATETIME date,
  EB_LASTMODIFYBY varchar2(40),
  INT_LEVEL number(10),
  STR_IDENTIYCARD varchar2(40),
  STR_SEX varchar2(10),
  STR_MARITIAL_STATUS varchar2(10),
  STR_PHNOENO varchar2(40),
  STR_EMAIL varchar2(100),
  STR_ADDRESS varchar2(200),
  STR_ISSUE_USER varchar2(40),
  STR_RELEASE_DATE date,
  STR_NOTICE_DATE date,
  STR_ISLOCK varchar2(10),
  STR_DEPARTMENT varchar2(40),
  EB_DATAPERMIT varchar2(40),
  STR_ZIP_CODE varchar2(20),
  STR_STATUS varchar2(10),
  STR_MOBILEPHONE varchar2(40),
  STR_ENTRY_DATE date,
  STR_LEAVEDATE date,
  STR_TEXT varchar2(400),
  STR_ADDRESS2 varchar2(200),
  EB_ISDELETE varchar2(10),
  EB_BIGDEPARTMENT varchar2(40),
  EB_CREATEBY varchar2(40)
);

create table EB_ROLEINFO (
  STR_ROLE_CODE varchar2(40) primary key,
  STR_MALL_CODE varchar2(40),
  STR_DESC varchar2(200),
  EB_CREATE_DATETIME date,
  EB_LASTMODIFY_DATETIME date,
  EB_LASTMODIFYBY varchar2(40),
  STR_PARENTCODE varchar2(40),
  EB_ISDELETE varchar2(10)
);

create table EB_USERROLE (
  STR_ROLE_CODE varchar2(40),
  STR_USER_CODE varchar2(40)
);

create table EB_PERMITINFO (
  STR_PERMIT_CODE varchar2(40) primary key,
  STR_PARENTCODE varchar2(40),
  STR_MODULE_CODE varchar2(40),
  STR_DESC varchar2(200),
  EB_URL varchar2(400),
  EB_ICON varchar2(200),
  EB_ISDELETE varchar2(10),
  EB_ISDATAPERMIT varchar2(10),
  INT_NODELEVEL number(10),
  EB_CREATE_DATETIME date,
  EB_LASTMODIFY_DATETIME date,
  EB_LASTMODIFYBY varchar2(40)
);

create table EB_ROLEPERMIT (
  STR_ROLE_CODE varchar2(40),
  STR_PERMIT_CODE varchar2(40)
);

create table EB_DATAPERMIT_RULE (
  EB_RULE_CODE varchar2(40),
  EB_PERMIT_CODE varchar2(40),
  EB_CONTRALID varchar2(40),
  EB_RULE_TEXT varchar2(4000)
);

create table EB_CONDITION (
  EB_ID varchar2(40) primary key,
  EB_MODULE varchar2(100),
  EB_JSON varchar2(4000),
  EB_ISDEFAULT varchar2(10),
  EB_ISDATARULE varchar2(10),
  EB_LASTMODIFYBY varchar2(40)
);

-- Rows of a saved condition (IService_Svc.PickupSave, Query 拾取器明细查询; ISYS.SaveDataPermit)
create table if not exists EB_CONDITION_DETAIL (
  EB_ID varchar2(40) primary key,
  EB_NAME varchar2(200),
  EB_PARENT_ID varchar2(40),
  EB_TYPE varchar2(40),
  EB_FIELD varchar2(100),
  EB_VALUE varchar2(4000),
  EB_TREM varchar2(40),
  EB_LOGIC varchar2(40),
  EB_ATTTYPE varchar2(40),
  EB_CONDITION_ID varchar2(40)
);

-- Malls (IService_Svc.MallEdit, Query Mall): every property of Model.XF_BSMALLID is a column
create table XF_BSMALLID (
  XF_MALLID varchar2(40) primary key
);

-- System service (SYSBase.ISYS): parameters, data roles, conditions, dimensions, tasks, notices, log
create table EB_SYSPARAM (
  STR_KEY varchar2(100) primary key,
  STR_VALUE varchar2(4000)
);

create table EB_DATA_ROLE (
  EB_ROLE_CODE varchar2(40) primary key,
  EB_TEXT varchar2(200)
);

create table EB_DISMENSIONALITY (
  EB_ID varchar2(40) primary key,
  EB_DESC varchar2(200),
  EB_PARENT_CODE varchar2(40),
  EB_LEVEL number(10),
  EB_CREATE_DATETIME date,
  EB_LASTMODIFY_DATETIME date,
  EB_LASTMODIFYBY varchar2(40),
  EB_CREATEBY varchar2(40),
  EB_ISDELETE number(1) default 0,
  EB_CHILDREN_LABEL varchar2(100),
  EB_DELETEABLE number(1) default 1,
  EB_ROOT_CODE varchar2(40)
);

create table EB_TASK (
  EB_TASK_CODE number(10) primary key,
  EB_USER_CODE varchar2(40),
  EB_DESC varchar2(4000),
  EB_TITLE varchar2(200),
  EB_FROM date,
  EB_TO date,
  EB_ALL_DAY varchar2(10),
  EB_COLOR number(10)
);

create table EB_NOTICES (
  EB_NOTICES_CODE varchar2(40) primary key,
  EB_TITLE varchar2(200),
  EB_CONTENT varchar2(4000),
  EB_PROMULGATOR varchar2(40),
  EB_TOP number(10),
  EB_ISDELETE number(1),
  EB_CREATE_DATETIME date,
  EB_LASTMODIFY_DATETIME date,
  EB_LASTMODIFYBY varchar2(40),
  EB_CREATEBY varchar2(40)
);

create table EB_NOTICES_DETAIL (
  EB_NOTICES_CODE varchar2(40),
  EB_RECIPIENT varchar2(40)
);

-- written by log4net's AdoNetAppender (log4net.config), read by SysLogReport
create table EB_LOG (
  EB_DATE date,
  EB_LOGLEVEL varchar2(20),
  EB_IPADDRESS varchar2(50),
  EB_USERID varchar2(40),
  EB_MESSAGE varchar2(4000)
);

-- Seed: two permits (one under data permission), a department root
insert into EB_PERMITINFO (STR_PERMIT_CODE, STR_PARENTCODE, STR_MODULE_CODE, STR_DESC, EB_URL, EB_ICON, EB_ISDELETE, EB_ISDATAPERMIT, INT_NODELEVEL, EB_CREATE_DATETIME, EB_LASTMODIFY_DATETIME, EB_LASTMODIFYBY)
  values ('P_SYS', '', 'SYS', '系统管理', '', '', '0', '0', 1, to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), 'admin');
insert into EB_PERMITINFO (STR_PERMIT_CODE, STR_PARENTCODE, STR_MODULE_CODE, STR_DESC, EB_URL, EB_ICON, EB_ISDELETE, EB_ISDATAPERMIT, INT_NODELEVEL, EB_CREATE_DATETIME, EB_LASTMODIFY_DATETIME, EB_LASTMODIFYBY)
  values ('P_USER', 'P_SYS', 'SYS', '用户管理', 'SYS/User.aspx', '', '0', '1', 2, to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), 'admin');
insert into EB_DISMENSIONALITY (EB_ID, EB_DESC, EB_PARENT_CODE, EB_LEVEL, EB_CREATE_DATETIME, EB_LASTMODIFY_DATETIME, EB_LASTMODIFYBY, EB_CREATEBY, EB_ISDELETE, EB_CHILDREN_LABEL, EB_DELETEABLE, EB_ROOT_CODE)
  values ('D00', '集团', null, 0, to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), 'admin', 'admin', 0, '部门', 0, 'D00');

-- Assessment
create table EB_FLOOR (
  EB_FLOOR_ID varchar2(40) primary key,
  EB_DESC varchar2(200)
);

create table EB_INDUSTRY (
  EB_INDUSTRY_ID varchar2(40) primary key,
  EB_DESC varchar2(200)
);

create table EB_STORE (
  EB_STORE_ID varchar2(40) primary key,
  EB_FLOOR_ID varchar2(40),
  EB_INDUSTRY_ID varchar2(40),
  EB_DESC varchar2(200)
);

create table EB_MANAGEMENT_TYPE (
  EB_TYPE_ID varchar2(40) primary key,
  EB_INDUSTRY_ID varchar2(40),
  EB_DESC varchar2(200),
  EB_SHIFT_ID varchar2(40),
  EB_LASTMODIFY_DATETIME date
);

create table EB_MANAGEMENT_ITEM (
  EB_ITEM_ID varchar2(40) primary key,
  EB_TYPE_ID varchar2(40),
  EB_DESC varchar2(200),
  EB_ISTEXT varchar2(10)
);

create table EB_ITEM_OPTION (
  EB_OPTION_ID varchar2(40) primary key,
  EB_ITEM_ID varchar2(40),
  EB_DESC varchar2(200),
  EB_SCORE number(10,2)
);

create table EB_ACCESSMENT (
  EB_ACCESS_ID varchar2(40) primary key,
  EB_DESC varchar2(200),
  EB_CREATE_DATE date,
  EB_ACCESS_DATE date,
  EB_LASTMODIFY_DATETIME date
);

create table EB_STORE_ACCESS (
  EB_ACCESS_ID varchar2(40),
  EB_STORE_ID varchar2(40),
  EB_TOTAL number(10,2),
  primary key (EB_ACCESS_ID, EB_STORE_ID)
);

create table EB_STORE_ACCESS_DETAIL (
  EB_ACCESS_ID varchar2(40),
  EB_STORE_ID varchar2(40),
  EB_ITEM_ID varchar2(40),
  EB_TEXT varchar2(400),
  EB_OPTION_ID varchar2(40),
  EB_LASTMODIFY_DATETIME date,
  primary key (EB_ACCESS_ID, EB_STORE_ID, EB_ITEM_ID)
);

create table EB_EVENT (
  EB_EVENT_ID varchar2(40) primary key,
  EB_DESC varchar2(400),
  EB_PIC varchar2(200)
);

-- Sequences (Accessment/Public.cs GetDocno, GetNextVipCode)
create sequence DOCNO_SEQUENCE start with 1;
create sequence VIP_SEQUENCE start with 1;

-- Seed: one user without a role; the code compares the password as stored
insert into EB_USERINFO (STR_USER_CODE, STR_MALL_CODE, STR_LOGIN_NAME, STR_LOGIN_PWD, EB_CREATE_DATETIME, EB_LASTMODIFY_DATETIME, EB_LASTMODIFYBY, INT_LEVEL, STR_ISLOCK, EB_ISDELETE)
  values ('admin', 'M01', '管理员', 'admin123', to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'), 'admin', 0, '0', '0');

-- Seed: floors, industries, stores
insert into EB_FLOOR values ('F1', '一楼');
insert into EB_FLOOR values ('F2', '二楼');
insert into EB_INDUSTRY values ('IND01', '餐饮');
insert into EB_INDUSTRY values ('IND02', '零售');
insert into EB_STORE values ('S101', 'F1', 'IND01', '一楼餐厅');
insert into EB_STORE values ('S102', 'F1', 'IND02', '一楼便利店');
insert into EB_STORE values ('S201', 'F2', 'IND02', '二楼服装店');

-- Seed: checklist of each industry (types, items, options; a negative score is a deduction)
insert into EB_MANAGEMENT_TYPE values ('T01', 'IND01', '卫生', 'D', to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_MANAGEMENT_TYPE values ('T02', 'IND01', '服务', 'D', to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_MANAGEMENT_TYPE values ('T03', 'IND02', '陈列', 'D', to_date('2024-06-01 08:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_MANAGEMENT_ITEM values ('I01', 'T01', '地面清洁', '0');
insert into EB_MANAGEMENT_ITEM values ('I02', 'T01', '餐具消毒', '0');
insert into EB_MANAGEMENT_ITEM values ('I03', 'T02', '服务态度', '0');
insert into EB_MANAGEMENT_ITEM values ('I04', 'T02', '其它情况', '1');
insert into EB_MANAGEMENT_ITEM values ('I05', 'T03', '货品陈列', '0');
insert into EB_ITEM_OPTION values ('O01', 'I01', '良好', 0);
insert into EB_ITEM_OPTION values ('O02', 'I01', '一般', -2);
insert into EB_ITEM_OPTION values ('O03', 'I01', '差', -5);
insert into EB_ITEM_OPTION values ('O04', 'I02', '合格', 0);
insert into EB_ITEM_OPTION values ('O05', 'I02', '不合格', -3.5);
insert into EB_ITEM_OPTION values ('O06', 'I03', '好', 0);
insert into EB_ITEM_OPTION values ('O07', 'I03', '差', -3);
insert into EB_ITEM_OPTION values ('O08', 'I05', '整齐', 0);
insert into EB_ITEM_OPTION values ('O09', 'I05', '凌乱', -1);

-- Seed: two inspection days
insert into EB_ACCESSMENT values ('20240601', '2024-06-01巡检', to_date('2024-05-31 18:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-01 00:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-05-31 18:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_ACCESSMENT values ('20240602', '2024-06-02巡检', to_date('2024-06-01 18:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-02 00:00:00', 'yyyy-mm-dd hh24:mi:ss'), to_date('2024-06-01 18:00:00', 'yyyy-mm-dd hh24:mi:ss'));

-- Seed: 2024-06-01, store S101 has answered all four items of its industry (total 100 - 2 - 3.5 = 94.5);
-- store S201 already has its total
insert into EB_STORE_ACCESS_DETAIL values ('20240601', 'S101', 'I01', null, 'O02', to_date('2024-06-01 10:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_STORE_ACCESS_DETAIL values ('20240601', 'S101', 'I02', null, 'O05', to_date('2024-06-01 10:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_STORE_ACCESS_DETAIL values ('20240601', 'S101', 'I03', null, 'O06', to_date('2024-06-01 10:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_STORE_ACCESS_DETAIL values ('20240601', 'S101', 'I04', '门口有杂物', null, to_date('2024-06-01 10:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_STORE_ACCESS_DETAIL values ('20240601', 'S201', 'I05', null, 'O09', to_date('2024-06-01 11:00:00', 'yyyy-mm-dd hh24:mi:ss'));
insert into EB_STORE_ACCESS values ('20240601', 'S201', 99);

commit;
