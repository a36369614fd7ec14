-- Stands in for SQL Server's ASP.NET role schema for the Cysania code, in MariaDB: the tables and
-- procedures that the framework's SqlRoleProvider (under Mono) calls through the TDS stand-in.
-- A procedure's OUT parameter ReturnValue is the return status the provider reads. Name lists come
-- comma-separated, as the provider passes them.

DROP TABLE IF EXISTS aspnet_UsersInRoles, aspnet_Roles, aspnet_Users, aspnet_Applications, aspnet_SchemaVersions;

CREATE TABLE aspnet_SchemaVersions (
  Feature VARCHAR(128) NOT NULL,
  CompatibleSchemaVersion VARCHAR(128) NOT NULL,
  IsCurrentVersion TINYINT(1) NOT NULL,
  PRIMARY KEY (Feature, CompatibleSchemaVersion)
);
INSERT INTO aspnet_SchemaVersions VALUES ('role manager', '1', 1);

CREATE TABLE aspnet_Applications (
  ApplicationId CHAR(36) NOT NULL PRIMARY KEY,
  ApplicationName VARCHAR(256) NOT NULL UNIQUE
);

CREATE TABLE aspnet_Users (
  UserId CHAR(36) NOT NULL PRIMARY KEY,
  ApplicationId CHAR(36) NOT NULL,
  UserName VARCHAR(256) NOT NULL,
  IsAnonymous TINYINT(1) NOT NULL DEFAULT 0,
  LastActivityDate DATETIME NOT NULL,
  UNIQUE (ApplicationId, UserName)
);

CREATE TABLE aspnet_Roles (
  RoleId CHAR(36) NOT NULL PRIMARY KEY,
  ApplicationId CHAR(36) NOT NULL,
  RoleName VARCHAR(256) NOT NULL,
  UNIQUE (ApplicationId, RoleName)
);

CREATE TABLE aspnet_UsersInRoles (
  UserId CHAR(36) NOT NULL,
  RoleId CHAR(36) NOT NULL,
  PRIMARY KEY (UserId, RoleId)
);

DROP PROCEDURE IF EXISTS aspnet_CheckSchemaVersion;
DROP PROCEDURE IF EXISTS aspnet_Applications_CreateApplication;
DROP PROCEDURE IF EXISTS aspnet_Roles_CreateRole;
DROP PROCEDURE IF EXISTS aspnet_UsersInRoles_AddUsersToRoles;
DROP PROCEDURE IF EXISTS aspnet_UsersInRoles_IsUserInRole;
DROP PROCEDURE IF EXISTS aspnet_UsersInRoles_GetRolesForUser;

DELIMITER //

-- 0 when the feature's schema version is installed, else 1.
CREATE PROCEDURE aspnet_CheckSchemaVersion(IN Feature VARCHAR(128), IN CompatibleSchemaVersion VARCHAR(128), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(EXISTS (SELECT 1 FROM aspnet_SchemaVersions v
    WHERE v.Feature = LOWER(Feature) AND v.CompatibleSchemaVersion = CompatibleSchemaVersion), 0, 1);
END//

-- The application's id, created on first use.
CREATE PROCEDURE aspnet_Applications_CreateApplication(IN ApplicationName VARCHAR(256), OUT ApplicationId CHAR(36))
BEGIN
  SET ApplicationId = (SELECT a.ApplicationId FROM aspnet_Applications a WHERE LOWER(a.ApplicationName) = LOWER(ApplicationName));
  IF ApplicationId IS NULL THEN
    SET ApplicationId = UUID();
    INSERT INTO aspnet_Applications (ApplicationId, ApplicationName) VALUES (ApplicationId, ApplicationName);
  END IF;
END//

-- 0 created, 1 the role already exists.
CREATE PROCEDURE aspnet_Roles_CreateRole(IN ApplicationName VARCHAR(256), IN RoleName VARCHAR(256), OUT ReturnValue INT)
BEGIN
  DECLARE appId CHAR(36);
  CALL aspnet_Applications_CreateApplication(ApplicationName, appId);
  IF EXISTS (SELECT 1 FROM aspnet_Roles r WHERE r.ApplicationId = appId AND LOWER(r.RoleName) = LOWER(RoleName)) THEN
    SET ReturnValue = 1;
  ELSE
    INSERT INTO aspnet_Roles (RoleId, ApplicationId, RoleName) VALUES (UUID(), appId, RoleName);
    SET ReturnValue = 0;
  END IF;
END//

-- Adds every user to every role; users not yet known are created. 0 done; 2 a role is missing and
-- 3 a user is already in a role, each with a row naming it, and nothing added.
CREATE PROCEDURE aspnet_UsersInRoles_AddUsersToRoles(IN ApplicationName VARCHAR(256), IN UserNames VARCHAR(4000),
  IN RoleNames VARCHAR(4000), IN CurrentTimeUtc DATETIME, OUT ReturnValue INT)
BEGIN
  DECLARE appId CHAR(36);
  CALL aspnet_Applications_CreateApplication(ApplicationName, appId);
  DROP TEMPORARY TABLE IF EXISTS tbNames, tbRoles, tbUsers;
  CREATE TEMPORARY TABLE tbNames (Kind CHAR(1), Name VARCHAR(256));
  INSERT INTO tbNames
    WITH RECURSIVE s (Kind, Name, Rest) AS (
      SELECT 'U', SUBSTRING_INDEX(UserNames, ',', 1), IF(LOCATE(',', UserNames) > 0, SUBSTRING(UserNames, LOCATE(',', UserNames) + 1), NULL)
      UNION ALL
      SELECT 'R', SUBSTRING_INDEX(RoleNames, ',', 1), IF(LOCATE(',', RoleNames) > 0, SUBSTRING(RoleNames, LOCATE(',', RoleNames) + 1), NULL)
      UNION ALL
      SELECT s.Kind, SUBSTRING_INDEX(s.Rest, ',', 1), IF(LOCATE(',', s.Rest) > 0, SUBSTRING(s.Rest, LOCATE(',', s.Rest) + 1), NULL)
      FROM s WHERE s.Rest IS NOT NULL)
    SELECT s.Kind, s.Name FROM s;
  CREATE TEMPORARY TABLE tbRoles AS SELECT r.RoleId, n.Name FROM tbNames n LEFT JOIN aspnet_Roles r
    ON r.ApplicationId = appId AND LOWER(r.RoleName) = LOWER(n.Name) WHERE n.Kind = 'R';
  IF EXISTS (SELECT 1 FROM tbRoles t WHERE t.RoleId IS NULL) THEN
    SELECT t.Name FROM tbRoles t WHERE t.RoleId IS NULL LIMIT 1;
    SET ReturnValue = 2;
  ELSE
    INSERT INTO aspnet_Users (UserId, ApplicationId, UserName, IsAnonymous, LastActivityDate)
      SELECT UUID(), appId, n.Name, 0, CurrentTimeUtc FROM tbNames n WHERE n.Kind = 'U'
      AND NOT EXISTS (SELECT 1 FROM aspnet_Users u WHERE u.ApplicationId = appId AND LOWER(u.UserName) = LOWER(n.Name));
    CREATE TEMPORARY TABLE tbUsers AS SELECT u.UserId, u.UserName FROM tbNames n JOIN aspnet_Users u
      ON u.ApplicationId = appId AND LOWER(u.UserName) = LOWER(n.Name) WHERE n.Kind = 'U';
    IF EXISTS (SELECT 1 FROM tbUsers u, tbRoles t, aspnet_UsersInRoles ur WHERE ur.UserId = u.UserId AND ur.RoleId = t.RoleId) THEN
      SELECT u.UserName, r.RoleName FROM tbUsers u JOIN aspnet_UsersInRoles ur ON ur.UserId = u.UserId
        JOIN aspnet_Roles r ON r.RoleId = ur.RoleId JOIN tbRoles t ON t.RoleId = r.RoleId LIMIT 1;
      SET ReturnValue = 3;
    ELSE
      INSERT INTO aspnet_UsersInRoles (UserId, RoleId) SELECT u.UserId, t.RoleId FROM tbUsers u, tbRoles t;
      SET ReturnValue = 0;
    END IF;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tbNames, tbRoles, tbUsers;
END//

-- 1 the user is in the role, 0 not, 2 no such user, 3 no such role.
CREATE PROCEDURE aspnet_UsersInRoles_IsUserInRole(IN ApplicationName VARCHAR(256), IN UserName VARCHAR(256),
  IN RoleName VARCHAR(256), OUT ReturnValue INT)
BEGIN
  DECLARE appId, userId, roleId CHAR(36);
  SET appId = (SELECT a.ApplicationId FROM aspnet_Applications a WHERE LOWER(a.ApplicationName) = LOWER(ApplicationName));
  SET userId = (SELECT u.UserId FROM aspnet_Users u WHERE u.ApplicationId = appId AND LOWER(u.UserName) = LOWER(UserName));
  SET roleId = (SELECT r.RoleId FROM aspnet_Roles r WHERE r.ApplicationId = appId AND LOWER(r.RoleName) = LOWER(RoleName));
  SET ReturnValue = CASE WHEN userId IS NULL THEN 2 WHEN roleId IS NULL THEN 3
    WHEN EXISTS (SELECT 1 FROM aspnet_UsersInRoles ur WHERE ur.UserId = userId AND ur.RoleId = roleId) THEN 1 ELSE 0 END;
END//

-- The user's role names, sorted; 0, or 1 with no rows when the user is unknown.
CREATE PROCEDURE aspnet_UsersInRoles_GetRolesForUser(IN ApplicationName VARCHAR(256), IN UserName VARCHAR(256), OUT ReturnValue INT)
BEGIN
  DECLARE userId CHAR(36);
  SET userId = (SELECT u.UserId FROM aspnet_Users u JOIN aspnet_Applications a ON a.ApplicationId = u.ApplicationId
    WHERE LOWER(a.ApplicationName) = LOWER(ApplicationName) AND LOWER(u.UserName) = LOWER(UserName));
  IF userId IS NULL THEN
    SET ReturnValue = 1;
  ELSE
    SELECT r.RoleName FROM aspnet_UsersInRoles ur JOIN aspnet_Roles r ON r.RoleId = ur.RoleId
      WHERE ur.UserId = userId ORDER BY r.RoleName;
    SET ReturnValue = 0;
  END IF;
END//

DELIMITER ;
