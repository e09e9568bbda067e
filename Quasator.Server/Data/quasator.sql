-- Schema of the quasator database on SQLite, which stands in for SQL Server here. Run at every
-- start; each statement leaves existing tables and rows as they are.

-- ASP.NET Core Identity (ApplicationIdentityDbContext); quasatorContext maps the users, roles and
-- user roles tables too.
CREATE TABLE IF NOT EXISTS "AspNetRoles" (
    "Id" TEXT NOT NULL PRIMARY KEY,
    "Name" TEXT NULL,
    "NormalizedName" TEXT NULL,
    "ConcurrencyStamp" TEXT NULL
);
CREATE UNIQUE INDEX IF NOT EXISTS "RoleNameIndex" ON "AspNetRoles" ("NormalizedName");

CREATE TABLE IF NOT EXISTS "AspNetUsers" (
    "Id" TEXT NOT NULL PRIMARY KEY,
    "UserName" TEXT NULL,
    "NormalizedUserName" TEXT NULL,
    "Email" TEXT NULL,
    "NormalizedEmail" TEXT NULL,
    "EmailConfirmed" INTEGER NOT NULL,
    "PasswordHash" TEXT NULL,
    "SecurityStamp" TEXT NULL,
    "ConcurrencyStamp" TEXT NULL,
    "PhoneNumber" TEXT NULL,
    "PhoneNumberConfirmed" INTEGER NOT NULL,
    "TwoFactorEnabled" INTEGER NOT NULL,
    "LockoutEnd" TEXT NULL,
    "LockoutEnabled" INTEGER NOT NULL,
    "AccessFailedCount" INTEGER NOT NULL
);
CREATE INDEX IF NOT EXISTS "EmailIndex" ON "AspNetUsers" ("NormalizedEmail");
CREATE UNIQUE INDEX IF NOT EXISTS "UserNameIndex" ON "AspNetUsers" ("NormalizedUserName");

CREATE TABLE IF NOT EXISTS "AspNetRoleClaims" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "RoleId" TEXT NOT NULL REFERENCES "AspNetRoles" ("Id") ON DELETE CASCADE,
    "ClaimType" TEXT NULL,
    "ClaimValue" TEXT NULL
);

CREATE TABLE IF NOT EXISTS "AspNetUserClaims" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "UserId" TEXT NOT NULL REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE,
    "ClaimType" TEXT NULL,
    "ClaimValue" TEXT NULL
);

CREATE TABLE IF NOT EXISTS "AspNetUserLogins" (
    "LoginProvider" TEXT NOT NULL,
    "ProviderKey" TEXT NOT NULL,
    "ProviderDisplayName" TEXT NULL,
    "UserId" TEXT NOT NULL REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE,
    PRIMARY KEY ("LoginProvider", "ProviderKey")
);

CREATE TABLE IF NOT EXISTS "AspNetUserRoles" (
    "UserId" TEXT NOT NULL REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE,
    "RoleId" TEXT NOT NULL REFERENCES "AspNetRoles" ("Id") ON DELETE CASCADE,
    PRIMARY KEY ("UserId", "RoleId")
);

CREATE TABLE IF NOT EXISTS "AspNetUserTokens" (
    "UserId" TEXT NOT NULL REFERENCES "AspNetUsers" ("Id") ON DELETE CASCADE,
    "LoginProvider" TEXT NOT NULL,
    "Name" TEXT NOT NULL,
    "Value" TEXT NULL,
    PRIMARY KEY ("UserId", "LoginProvider", "Name")
);

-- quasatorContext. CreatedAt takes the current time when an insert leaves it out, as getdate()
-- did on SQL Server.
CREATE TABLE IF NOT EXISTS "Statuses" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT NULL,
    "Color" TEXT NULL,
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "DeletedAt" datetime NULL
);

CREATE TABLE IF NOT EXISTS "TypeOfActions" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT NULL,
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "DeletedAt" datetime NULL,
    "ProcessedAt" datetime NULL,
    "CreatedBy" TEXT NULL,
    "UpdatedBy" TEXT NULL,
    "DeletedBy" TEXT NULL,
    "ProcessedBy" TEXT NULL
);

-- ShowEvent counts and writes comments as action type 1 and thumbs as action type 2.
INSERT OR IGNORE INTO "TypeOfActions" ("Id", "Name") VALUES (1, 'Comment'), (2, 'Thumbs');

CREATE TABLE IF NOT EXISTS "TypeOfEvents" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT NULL,
    "svg" TEXT NULL,
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "CreatedBy" TEXT NULL,
    "UpdatedBy" TEXT NULL
);

CREATE TABLE IF NOT EXISTS "Files" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "BlobFile" BLOB NULL,
    "HashCode" TEXT NULL,
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL
);

CREATE TABLE IF NOT EXISTS "PoliDivs" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "ParentId" INTEGER NULL REFERENCES "PoliDivs" ("Id"),
    "Name" TEXT NULL,
    "Code" TEXT NULL,
    "Lat" REAL NULL,
    "Lng" REAL NULL,
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "DeletedAt" datetime NULL,
    "ProcessedAt" datetime NULL,
    "CreatedBy" TEXT NULL,
    "UpdatedBy" TEXT NULL,
    "DeletedBy" TEXT NULL,
    "ProcessedBy" TEXT NULL
);

CREATE TABLE IF NOT EXISTS "PoliDivEntities" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "ParentId" INTEGER NULL REFERENCES "PoliDivEntities" ("Id"),
    "PoliDivId" INTEGER NULL REFERENCES "PoliDivs" ("Id"),
    "Name" TEXT NULL,
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "DeletedAt" datetime NULL,
    "ProcessedAt" datetime NULL
);

CREATE TABLE IF NOT EXISTS "Events" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "TypeOfEventId" INTEGER NOT NULL REFERENCES "TypeOfEvents" ("Id"),
    "Observation" TEXT NULL,
    "Lat" REAL NULL,
    "Lng" REAL NULL,
    "StatusId" INTEGER NULL REFERENCES "Statuses" ("Id"),
    "PoliDivEntity" INTEGER NULL REFERENCES "PoliDivEntities" ("Id"),
    "PoliDivId" INTEGER NULL REFERENCES "PoliDivs" ("Id"),
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "CreatedBy" TEXT NULL REFERENCES "AspNetUsers" ("Id"),
    "UpdatedBy" TEXT NULL
);

CREATE TABLE IF NOT EXISTS "EventActions" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "TypeOfActionId" INTEGER NOT NULL REFERENCES "TypeOfActions" ("Id"),
    "EventId" INTEGER NOT NULL REFERENCES "Events" ("Id"),
    "Comment" TEXT NULL,
    "Thumbs" INTEGER NULL,
    "StatusId" INTEGER NULL REFERENCES "Statuses" ("Id"),
    "StatusIdOld" INTEGER NULL REFERENCES "Statuses" ("Id"),
    "FileId" INTEGER NULL REFERENCES "Files" ("Id"),
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL,
    "DeletedAt" datetime NULL,
    "ProcessedAt" datetime NULL,
    "AssignedByAt" datetime NULL,
    "CreatedBy" TEXT NULL REFERENCES "AspNetUsers" ("Id"),
    "UpdatedBy" TEXT NULL,
    "DeletedBy" TEXT NULL,
    "ProcessedBy" TEXT NULL
);

CREATE TABLE IF NOT EXISTS "EventFiles" (
    "Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "EventId" INTEGER NOT NULL REFERENCES "Events" ("Id"),
    "FileId" INTEGER NOT NULL REFERENCES "Files" ("Id"),
    "CreatedAt" datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "UpdatedAt" datetime NULL
);
