-- Creates the tables of the DB2 ASP.NET providers (membership, roles, profiles, session state,
-- site map, personalization, web events). Ids of aspnet_Users are Guids kept as CHAR(36) text,
-- booleans are SMALLINT 0 or 1, dates are UTC TIMESTAMPs.
-- Rows stay within the 4005 bytes of a 4K page; long texts are CLOBs. BLOB and CLOB are DB2
-- types: on PostgreSQL (the stand-in) they must exist, e.g. as domains over BYTEA and TEXT.
-- The extended membership and role providers create their webpages_* tables themselves.

CREATE TABLE aspnet_Users (
  UserId CHAR(36) NOT NULL,
  ApplicationName VARCHAR(256) NOT NULL,
  UserName VARCHAR(256) NOT NULL,
  LoweredUserName VARCHAR(256) NOT NULL,
  IsAnonymous SMALLINT NOT NULL DEFAULT 0,
  LastActivityDate TIMESTAMP NOT NULL,
  PRIMARY KEY (UserId),
  UNIQUE (ApplicationName, LoweredUserName)
);

CREATE TABLE aspnet_Membership (
  UserId CHAR(36) NOT NULL,
  Email VARCHAR(256),
  LoweredEmail VARCHAR(256),
  Password VARCHAR(512) NOT NULL,
  PasswordFormat INTEGER NOT NULL,
  PasswordSalt VARCHAR(128) NOT NULL,
  PasswordQuestion VARCHAR(256),
  PasswordAnswer VARCHAR(512),
  IsApproved SMALLINT NOT NULL,
  IsLockedOut SMALLINT NOT NULL,
  CreateDate TIMESTAMP NOT NULL,
  LastLoginDate TIMESTAMP NOT NULL,
  LastPasswordChangedDate TIMESTAMP NOT NULL,
  LastLockoutDate TIMESTAMP NOT NULL,
  FailedPswdAttemptCount INTEGER NOT NULL,
  FailedPswdAttemptWindowStart TIMESTAMP NOT NULL,
  FailedAnswerAttemptCount INTEGER NOT NULL,
  FailedAnswerAttemptWindowStart TIMESTAMP NOT NULL,
  UserComment VARCHAR(1000),
  PRIMARY KEY (UserId)
);

CREATE TABLE aspnet_Roles (
  RoleId CHAR(36) NOT NULL,
  ApplicationName VARCHAR(256) NOT NULL,
  RoleName VARCHAR(256) NOT NULL,
  LoweredRoleName VARCHAR(256) NOT NULL,
  PRIMARY KEY (RoleId),
  UNIQUE (ApplicationName, LoweredRoleName)
);

CREATE TABLE aspnet_UsersInRoles (
  UserId CHAR(36) NOT NULL,
  RoleId CHAR(36) NOT NULL,
  PRIMARY KEY (UserId, RoleId)
);

CREATE TABLE aspnet_Profile (
  UserId CHAR(36) NOT NULL,
  PropertyNames CLOB NOT NULL,
  PropertyValuesString CLOB NOT NULL,
  PropertyValuesBinary BLOB,
  LastUpdatedDate TIMESTAMP NOT NULL,
  PRIMARY KEY (UserId)
);

CREATE TABLE aspnet_Sessions (
  SessionId VARCHAR(88) NOT NULL,
  ApplicationName VARCHAR(256) NOT NULL,
  Created TIMESTAMP NOT NULL,
  Expires TIMESTAMP NOT NULL,
  LockDate TIMESTAMP NOT NULL,
  LockId INTEGER NOT NULL,
  SessionTimeout INTEGER NOT NULL,
  Locked SMALLINT NOT NULL,
  SessionItems BLOB,
  Flags INTEGER NOT NULL,
  PRIMARY KEY (SessionId, ApplicationName)
);

CREATE TABLE aspnet_SiteMap (
  Id INTEGER NOT NULL,
  ApplicationName VARCHAR(256) NOT NULL,
  Title VARCHAR(256),
  Description VARCHAR(512),
  Url VARCHAR(512),
  Roles VARCHAR(512),
  ParentId INTEGER,
  PRIMARY KEY (ApplicationName, Id)
);

CREATE TABLE aspnet_PersonalizationAllUsers (
  ApplicationName VARCHAR(256) NOT NULL,
  PagePath VARCHAR(256) NOT NULL,
  PageSettings BLOB NOT NULL,
  LastUpdatedDate TIMESTAMP NOT NULL,
  PRIMARY KEY (ApplicationName, PagePath)
);

CREATE TABLE aspnet_PersonalizationPerUser (
  ApplicationName VARCHAR(256) NOT NULL,
  PagePath VARCHAR(256) NOT NULL,
  UserId CHAR(36) NOT NULL,
  PageSettings BLOB NOT NULL,
  LastUpdatedDate TIMESTAMP NOT NULL,
  PRIMARY KEY (ApplicationName, PagePath, UserId)
);

CREATE TABLE aspnet_webevent_events (
  EventId CHAR(32) NOT NULL,
  EventTimeUtc TIMESTAMP NOT NULL,
  EventTime TIMESTAMP NOT NULL,
  EventType VARCHAR(256) NOT NULL,
  EventSequence DECIMAL(19, 0) NOT NULL,
  EventOccurrence DECIMAL(19, 0) NOT NULL,
  EventCode INTEGER NOT NULL,
  EventDetailCode INTEGER NOT NULL,
  Message VARCHAR(1024),
  ApplicationPath VARCHAR(256),
  ApplicationVirtualPath VARCHAR(256),
  MachineName VARCHAR(256) NOT NULL,
  RequestUrl VARCHAR(1024),
  ExceptionType VARCHAR(256),
  Details CLOB,
  PRIMARY KEY (EventId)
);
