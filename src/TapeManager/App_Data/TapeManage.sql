-- TapeManage: 磁带管理数据库 (SQL Server)
CREATE TABLE Tape (
    ID int IDENTITY(1,1) PRIMARY KEY,
    strTapeGuid nvarchar(50) NULL,
    strTapeID nvarchar(50) NULL,
    strClipName nvarchar(200) NULL,
    strLogicID nvarchar(50) NULL,
    strDuration nvarchar(20) NULL,
    strChnName nvarchar(50) NULL,
    tPlayTime nvarchar(20) NULL,
    tPlayDate datetime NULL,
    tReserveDate datetime NULL,
    TapeInTime datetime NULL,
    sendusername nvarchar(50) NULL,
    strTapeLocation nvarchar(50) NULL,
    strTapeState nvarchar(20) NULL
);
GO
CREATE TABLE Tape_transfer (
    ID int IDENTITY(1,1) PRIMARY KEY,
    strTapeGuid nvarchar(50) NULL,
    Opuser nvarchar(50) NULL,
    ConfirmUser nvarchar(50) NULL,
    OpTime datetime NULL,
    srcLocation nvarchar(50) NULL,
    DesLocation nvarchar(50) NULL
);
GO
CREATE TABLE TapeOpLog (
    ID int IDENTITY(1,1) PRIMARY KEY,
    TapeGuid nvarchar(50) NULL,
    Opuser nvarchar(50) NULL,
    OpTime datetime NULL,
    OpName nvarchar(20) NULL
);
GO
CREATE TABLE BatchInfo (
    ID int IDENTITY(1,1) PRIMARY KEY,
    FirstIn int NULL,
    LastIn int NULL,
    Clipnames nvarchar(max) NULL,
    Channel nvarchar(200) NULL,
    OpTime datetime NULL,
    Sender nvarchar(50) NULL
);
GO
CREATE TABLE users (
    ID int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(50) NOT NULL,
    strpassword nvarchar(50) NULL,
    UserGuid nvarchar(50) NULL,
    qx nvarchar(50) NULL
);
GO
CREATE TABLE UserRole (
    ID int IDENTITY(1,1) PRIMARY KEY,
    RoleName nvarchar(50) NOT NULL,
    ManageChnName nvarchar(max) NULL,
    ManageTapeLocation nvarchar(max) NULL,
    LinkNames nvarchar(max) NULL,
    MenuNodes nvarchar(max) NULL
);
GO
CREATE TABLE LinkMap (
    ID int IDENTITY(1,1) PRIMARY KEY,
    LinkName nvarchar(50) NOT NULL,
    LinkUrl nvarchar(200) NOT NULL,
    NodeName nvarchar(50) NULL
);
GO
CREATE TABLE MenuNode (
    ID int IDENTITY(1,1) PRIMARY KEY,
    NodeName nvarchar(50) NOT NULL,
    SortOrder int NULL
);
GO
CREATE TABLE Channel (
    ID int IDENTITY(1,1) PRIMARY KEY,
    strChnName nvarchar(50) NOT NULL
);
GO
CREATE TABLE TapeLocation (
    ID int IDENTITY(1,1) PRIMARY KEY,
    strTapeLocation nvarchar(50) NOT NULL,
    qx int NULL
);
GO
CREATE VIEW View_Tape_transfer AS
SELECT t.ID, t.strTapeGuid, t.Opuser, t.ConfirmUser, t.OpTime, t.srcLocation, t.DesLocation,
       p.strChnName AS Channel, p.strClipName, p.tPlayDate
FROM Tape_transfer t LEFT JOIN Tape p ON p.strTapeGuid = t.strTapeGuid;
GO
CREATE VIEW View_Tape_OpLog AS
SELECT o.ID, o.TapeGuid, o.Opuser, o.OpTime, o.OpName,
       p.strChnName AS Channel, p.strClipName, p.tPlayDate
FROM TapeOpLog o LEFT JOIN Tape p ON p.strTapeGuid = o.TapeGuid;
GO
INSERT INTO MenuNode (NodeName, SortOrder) VALUES ('磁带业务', 3);
INSERT INTO MenuNode (NodeName, SortOrder) VALUES ('查询统计', 2);
INSERT INTO MenuNode (NodeName, SortOrder) VALUES ('系统管理', 1);
GO
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('磁带入库', 'TapeInput.aspx', '磁带业务');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('磁带调播', 'changestat.aspx', '磁带业务');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('从Excel导入', 'admin/TapeIn.aspx', '磁带业务');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('磁带管理', 'admin/TapeAdmin.aspx', '磁带业务');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('过期节目清理', 'TapeClear.aspx', '磁带业务');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('磁带状态查询', 'QueryTapeInfo.aspx', '查询统计');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('调拨状态查询', 'Tape_transferStat.aspx', '查询统计');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('入库批次查询', 'inQuery.aspx', '查询统计');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('日志查询', 'logQuery.aspx', '查询统计');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('日志清理', 'LogClear.aspx', '系统管理');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('频道管理', 'admin/ChannelManage.aspx', '系统管理');
INSERT INTO LinkMap (LinkName, LinkUrl, NodeName) VALUES ('用户角色管理', 'admin/UserRoleManage.aspx', '系统管理');
GO
INSERT INTO UserRole (RoleName, ManageChnName, ManageTapeLocation, LinkNames, MenuNodes) VALUES ('管理员', '全部频道', '全部位置',
    '磁带入库,磁带调播,从Excel导入,磁带管理,过期节目清理,磁带状态查询,调拨状态查询,入库批次查询,日志查询,日志清理,频道管理,用户角色管理',
    '磁带业务,查询统计,系统管理');
INSERT INTO users (username, strpassword, UserGuid, qx) VALUES ('admin', 'admin', '000001', '管理员');
GO
INSERT INTO Channel (strChnName) VALUES ('新闻频道');
INSERT INTO Channel (strChnName) VALUES ('综合频道');
INSERT INTO Channel (strChnName) VALUES ('影视频道');
GO
INSERT INTO TapeLocation (strTapeLocation, qx) VALUES ('频道', 1);
INSERT INTO TapeLocation (strTapeLocation, qx) VALUES ('导播科', 2);
INSERT INTO TapeLocation (strTapeLocation, qx) VALUES ('播出部', 2);
INSERT INTO TapeLocation (strTapeLocation, qx) VALUES ('资料库', 2);
GO
