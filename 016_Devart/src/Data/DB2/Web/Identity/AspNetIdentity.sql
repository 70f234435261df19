-- Creates the tables that DB2UserStore and DB2RoleStore read and write, in the current schema.
-- Names are quoted in mixed case because the stores quote them so (DB2Utils.QuoteIfNeed), and
-- each table has exactly the columns of its table class, since the stores read rows with SELECT *.
-- Bool fields are SMALLINT (DB2DataSource writes them as 1 and 0). Runs on DB2 and, through the
-- IBM.Data.DB2 stand-in, on PostgreSQL.

CREATE TABLE "AspNetUsers" (
  "Id" VARCHAR(128) NOT NULL,
  "UserName" VARCHAR(256) NOT NULL,
  "PasswordHash" VARCHAR(1024),
  "SecurityStamp" VARCHAR(1024),
  "Email" VARCHAR(256),
  "EmailConfirmed" SMALLINT NOT NULL,
  "PhoneNumber" VARCHAR(256),
  "PhoneNumberConfirmed" SMALLINT NOT NULL,
  "TwoFactorEnabled" SMALLINT NOT NULL,
  "LockoutEndDateUtc" TIMESTAMP,
  "LockoutEnabled" SMALLINT NOT NULL,
  "AccessFailedCount" INTEGER NOT NULL,
  PRIMARY KEY ("Id")
);

CREATE TABLE "AspNetRoles" (
  "Id" VARCHAR(128) NOT NULL,
  "Name" VARCHAR(256) NOT NULL,
  PRIMARY KEY ("Id")
);

CREATE TABLE "AspNetUserRoles" (
  "UserId" VARCHAR(128) NOT NULL,
  "RoleId" VARCHAR(128) NOT NULL,
  PRIMARY KEY ("UserId", "RoleId"),
  FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE,
  FOREIGN KEY ("RoleId") REFERENCES "AspNetRoles" ("Id") ON DELETE CASCADE
);

CREATE TABLE "AspNetUserClaims" (
  "Id" INTEGER NOT NULL GENERATED ALWAYS AS IDENTITY,
  "ClaimType" VARCHAR(1024),
  "ClaimValue" VARCHAR(1024),
  "UserId" VARCHAR(128) NOT NULL,
  PRIMARY KEY ("Id"),
  FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE
);

CREATE TABLE "AspNetUserLogins" (
  "UserId" VARCHAR(128) NOT NULL,
  "LoginProvider" VARCHAR(128) NOT NULL,
  "ProviderKey" VARCHAR(128) NOT NULL,
  PRIMARY KEY ("UserId", "LoginProvider", "ProviderKey"),
  FOREIGN KEY ("UserId") REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE
);
