-- Cysania schema for MariaDB (the procedures SqlDataProvider calls, reached through stubs/SqlServer)
SET NAMES utf8mb4;

-- Tables
CREATE TABLE cysania_Categories (
  Id INT AUTO_INCREMENT PRIMARY KEY, CategoryID CHAR(36) NOT NULL UNIQUE, Name VARCHAR(128), Path VARCHAR(256) NOT NULL UNIQUE,
  CreationDate DATETIME(3) NOT NULL, UpdateDate DATETIME(3) NOT NULL,
  PropertyNames LONGTEXT, PropertyValuesString LONGTEXT, PropertyValuesBinary LONGBLOB NOT NULL);
CREATE TABLE cysania_Documents (
  Id INT AUTO_INCREMENT PRIMARY KEY, DocumentID CHAR(36) NOT NULL UNIQUE, Path VARCHAR(256) NOT NULL, Name VARCHAR(32) NOT NULL,
  Subject VARCHAR(256), Content LONGTEXT, UserName VARCHAR(256), CreationDate DATETIME(3) NOT NULL, UpdateDate DATETIME(3) NOT NULL,
  TotalViews INT NOT NULL DEFAULT 0, TotalRatings INT NOT NULL DEFAULT 0,
  PropertyNames LONGTEXT, PropertyValuesString LONGTEXT, PropertyValuesBinary LONGBLOB NOT NULL, UNIQUE (Path, Name));
CREATE TABLE cysania_Relationships (
  Id INT AUTO_INCREMENT PRIMARY KEY, PrimaryPath VARCHAR(256) NOT NULL, ForeignPath VARCHAR(256) NOT NULL, UNIQUE (PrimaryPath, ForeignPath));
CREATE TABLE cysania_PropertyColumns (
  PropertyColumnID INT AUTO_INCREMENT PRIMARY KEY, Identifier VARCHAR(64), Title VARCHAR(64), Path VARCHAR(256) NOT NULL);
CREATE TABLE cysania_CustomProperties (
  CustomPropertyID INT AUTO_INCREMENT PRIMARY KEY, Identifier VARCHAR(64), Name VARCHAR(64) NOT NULL, Path VARCHAR(256) NOT NULL,
  DefaultValue VARCHAR(256), FullTypeName VARCHAR(256) NOT NULL, SerializeAs VARCHAR(16) NOT NULL, PropertyColumnID INT NOT NULL DEFAULT 0,
  Description VARCHAR(256), PropertyValueFormatString VARCHAR(256), IsIndexField TINYINT(1) NOT NULL DEFAULT 0,
  IsStored TINYINT(1), IsIndexed TINYINT(1), IsTokenized TINYINT(1), IsTermVectorStored TINYINT(1));
CREATE TABLE cysania_CustomPropertyControls (
  ID INT AUTO_INCREMENT PRIMARY KEY, CustomPropertyID INT NOT NULL, ControlXMLData LONGTEXT,
  FOREIGN KEY (CustomPropertyID) REFERENCES cysania_CustomProperties (CustomPropertyID) ON DELETE CASCADE);
CREATE TABLE cysania_Permissions (
  PermissionID INT AUTO_INCREMENT PRIMARY KEY, RoleName VARCHAR(256) NOT NULL, Path VARCHAR(256) NOT NULL,
  PropertyNames LONGTEXT, PropertyValuesString LONGTEXT, PropertyValuesBinary LONGBLOB NOT NULL, UNIQUE (Path, RoleName));
CREATE TABLE cysania_TypeColumns (
  TypeColumnID INT AUTO_INCREMENT PRIMARY KEY, Title VARCHAR(64), Path VARCHAR(256) NOT NULL);
CREATE TABLE cysania_Types (
  TypeID INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(32) NOT NULL, Path VARCHAR(256) NOT NULL, Description VARCHAR(256),
  TypeColumnID INT NOT NULL DEFAULT 0);
CREATE TABLE cysania_DocumentsInTypes (
  DocumentID CHAR(36) NOT NULL, TypeID INT NOT NULL, PRIMARY KEY (DocumentID, TypeID),
  FOREIGN KEY (DocumentID) REFERENCES cysania_Documents (DocumentID) ON DELETE CASCADE,
  FOREIGN KEY (TypeID) REFERENCES cysania_Types (TypeID) ON DELETE CASCADE);
CREATE TABLE cysania_RateItems (
  RateItemID INT AUTO_INCREMENT PRIMARY KEY, Path VARCHAR(256) NOT NULL, ItemName VARCHAR(32), Value INT NOT NULL DEFAULT 0);
CREATE TABLE cysania_DocumentRates (
  DocumentID CHAR(36) NOT NULL, RateItemID INT NOT NULL, Quality INT NOT NULL DEFAULT 0, PRIMARY KEY (DocumentID, RateItemID),
  FOREIGN KEY (DocumentID) REFERENCES cysania_Documents (DocumentID) ON DELETE CASCADE,
  FOREIGN KEY (RateItemID) REFERENCES cysania_RateItems (RateItemID) ON DELETE CASCADE);
CREATE TABLE cysania_PollItems (
  PollItemID INT AUTO_INCREMENT PRIMARY KEY, DocumentID CHAR(36) NOT NULL, PollItemName VARCHAR(64), PollItemValue INT NOT NULL DEFAULT 0,
  FOREIGN KEY (DocumentID) REFERENCES cysania_Documents (DocumentID) ON DELETE CASCADE);
CREATE TABLE cysania_Views (
  DocumentID CHAR(36) NOT NULL, ViewDate DATE NOT NULL, ViewCount INT NOT NULL, PRIMARY KEY (DocumentID, ViewDate),
  FOREIGN KEY (DocumentID) REFERENCES cysania_Documents (DocumentID) ON DELETE CASCADE);
CREATE TABLE cysania_IndexedDocuments (
  DocumentID CHAR(36) NOT NULL, IndexCategoryPath VARCHAR(256) NOT NULL, PRIMARY KEY (DocumentID, IndexCategoryPath));
CREATE TABLE cysania_IndexRuns (
  IndexCategoryPath VARCHAR(256) NOT NULL PRIMARY KEY, LastIndexDate DATETIME(3));
CREATE VIEW cysania_vDocuments AS
  SELECT d.Id, d.DocumentID, d.Path, d.Name, d.Subject, d.Content, d.UserName, d.CreationDate, d.UpdateDate, d.TotalViews, d.TotalRatings,
    d.PropertyNames, d.PropertyValuesString, d.PropertyValuesBinary, c.Name AS CategoryName
  FROM cysania_Documents d LEFT JOIN cysania_Categories c ON c.Path = d.Path;

-- Root section and the system permission names
INSERT INTO cysania_Categories (CategoryID, Name, Path, CreationDate, UpdateDate, PropertyNames, PropertyValuesString, PropertyValuesBinary)
  VALUES (UUID(), '/', '/', NOW(3), NOW(3), '', '', '');
INSERT INTO cysania_CustomProperties (Identifier, Name, Path, DefaultValue, FullTypeName, SerializeAs)
  SELECT 'permissions', n.Name, '/', 'Deny', 'System.String, mscorlib', 'String' FROM (SELECT 'ReadDocument' AS Name UNION ALL
  SELECT 'ListDocument' UNION ALL SELECT 'CreateDocument' UNION ALL SELECT 'EditDocument' UNION ALL SELECT 'DeleteDocument' UNION ALL
  SELECT 'ManageDocuments' UNION ALL SELECT 'ReadCategory' UNION ALL SELECT 'CreateCategory' UNION ALL SELECT 'EditCategory' UNION ALL
  SELECT 'DeleteCategory') n;

DELIMITER //
-- Path helpers
CREATE FUNCTION cx_IsCategory(p VARCHAR(256)) RETURNS TINYINT(1) READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM cysania_Categories c WHERE c.Path = p)//
-- NOW(3) at SQL Server's datetime precision (1/300 s), so that a date handed back through the
-- SQL Server stand-in (as SQL Server hands it) is the stored one, to the millisecond.
CREATE FUNCTION cx_Now() RETURNS DATETIME(3) NOT DETERMINISTIC NO SQL
  RETURN NOW(3) - INTERVAL MICROSECOND(NOW(3)) MICROSECOND
    + INTERVAL ROUND(ROUND(MICROSECOND(NOW(3)) DIV 1000 * 3 / 10) * 10 / 3) * 1000 MICROSECOND//
-- A role of ASP.NET's role store (aspnet_Roles, the host's schema), of any application.
CREATE FUNCTION cx_IsRole(r VARCHAR(256)) RETURNS TINYINT(1) READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM aspnet_Roles a WHERE LOWER(a.RoleName) = LOWER(r))//
CREATE FUNCTION cx_ParentPath(p VARCHAR(256)) RETURNS VARCHAR(256) DETERMINISTIC
  RETURN IF(p = '/', '/', LEFT(p, CHAR_LENGTH(p) - 1 - CHAR_LENGTH(SUBSTRING_INDEX(LEFT(p, CHAR_LENGTH(p) - 1), '/', -1))))//
CREATE PROCEDURE cx_RePath(IN op VARCHAR(256), IN np VARCHAR(256))
BEGIN
  DECLARE n INT DEFAULT CHAR_LENGTH(op) + 1;
  UPDATE cysania_Categories x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_Documents x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_CustomProperties x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_PropertyColumns x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_Permissions x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_Types x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_TypeColumns x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_RateItems x SET x.Path = CONCAT(np, SUBSTRING(x.Path, n)) WHERE LEFT(x.Path, n - 1) = op;
  UPDATE cysania_Relationships x SET x.PrimaryPath = CONCAT(np, SUBSTRING(x.PrimaryPath, n)) WHERE LEFT(x.PrimaryPath, n - 1) = op;
  UPDATE cysania_Relationships x SET x.ForeignPath = CONCAT(np, SUBSTRING(x.ForeignPath, n)) WHERE LEFT(x.ForeignPath, n - 1) = op;
END//
CREATE PROCEDURE cx_DeletePath(IN p VARCHAR(256))
BEGIN
  DECLARE n INT DEFAULT CHAR_LENGTH(p);
  DELETE x FROM cysania_Documents x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_Categories x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_CustomProperties x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_PropertyColumns x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_Permissions x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_Types x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_TypeColumns x WHERE LEFT(x.Path, n) = p;
  DELETE x FROM cysania_RateItems x WHERE LEFT(x.Path, n) = p;
END//

-- Custom properties and property columns
CREATE PROCEDURE cysania_CustomProperty_AddCustomProperty(IN identifier VARCHAR(64), IN Name VARCHAR(64), IN Path VARCHAR(256),
  IN DefaultValue VARCHAR(256), IN FullTypeName VARCHAR(256), IN SerializeAs VARCHAR(16), IN PropertyColumnID INT, IN Description VARCHAR(256),
  IN PropertyValueFormatString VARCHAR(256), IN IsIndexField TINYINT(1), IN IsStored TINYINT(1), IN IsIndexed TINYINT(1),
  IN IsTokenized TINYINT(1), IN IsTermVectorStored TINYINT(1), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(NOT cx_IsCategory(Path), 1, IF(EXISTS (SELECT 1 FROM cysania_CustomProperties p WHERE p.Identifier = identifier
    AND p.Name = Name AND (LEFT(p.Path, CHAR_LENGTH(Path)) = Path OR LEFT(Path, CHAR_LENGTH(p.Path)) = p.Path)), 2, 0));
  IF ReturnValue = 0 THEN
    INSERT INTO cysania_CustomProperties (Identifier, Name, Path, DefaultValue, FullTypeName, SerializeAs, PropertyColumnID, Description,
      PropertyValueFormatString, IsIndexField, IsStored, IsIndexed, IsTokenized, IsTermVectorStored)
    VALUES (identifier, Name, Path, DefaultValue, FullTypeName, SerializeAs, COALESCE(PropertyColumnID, 0), Description,
      PropertyValueFormatString, COALESCE(IsIndexField, 0), IsStored, IsIndexed, IsTokenized, IsTermVectorStored);
  END IF;
END//
CREATE PROCEDURE cysania_CustomProperty_DeleteCustomProperty(IN customPropertyID INT)
  DELETE p FROM cysania_CustomProperties p WHERE p.CustomPropertyID = customPropertyID//
CREATE PROCEDURE cysania_CustomProperty_UpdateCustomProperty(IN CustomPropertyID INT, IN Name VARCHAR(64), IN Path VARCHAR(256),
  IN DefaultValue VARCHAR(256), IN FullTypeName VARCHAR(256), IN SerializeAs VARCHAR(16), IN PropertyColumnID INT, IN Description VARCHAR(256),
  IN PropertyValueFormatString VARCHAR(256), IN IsIndexField TINYINT(1), IN IsStored TINYINT(1), IN IsIndexed TINYINT(1),
  IN IsTokenized TINYINT(1), IN IsTermVectorStored TINYINT(1), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(NOT cx_IsCategory(Path), 1, IF(EXISTS (SELECT 1 FROM cysania_CustomProperties p JOIN cysania_CustomProperties q
    ON q.CustomPropertyID = CustomPropertyID AND p.Identifier = q.Identifier WHERE p.CustomPropertyID <> CustomPropertyID
    AND p.Name = Name AND (LEFT(p.Path, CHAR_LENGTH(Path)) = Path OR LEFT(Path, CHAR_LENGTH(p.Path)) = p.Path)), 2, 0));
  IF ReturnValue = 0 THEN
    UPDATE cysania_CustomProperties p SET p.Name = Name, p.Path = Path, p.DefaultValue = DefaultValue, p.FullTypeName = FullTypeName,
      p.SerializeAs = SerializeAs, p.PropertyColumnID = COALESCE(PropertyColumnID, 0), p.Description = Description,
      p.PropertyValueFormatString = PropertyValueFormatString, p.IsIndexField = COALESCE(IsIndexField, 0), p.IsStored = IsStored,
      p.IsIndexed = IsIndexed, p.IsTokenized = IsTokenized, p.IsTermVectorStored = IsTermVectorStored
    WHERE p.CustomPropertyID = CustomPropertyID;
  END IF;
END//
CREATE PROCEDURE cysania_CustomProperty_GetCustomProperties(IN Path VARCHAR(256), IN Identifier VARCHAR(64))
  SELECT p.CustomPropertyID, p.Name, p.Path, p.DefaultValue, p.FullTypeName, p.SerializeAs, p.PropertyColumnID, p.Description,
    p.PropertyValueFormatString, p.IsIndexField, p.IsStored, p.IsIndexed, p.IsTokenized, p.IsTermVectorStored
  FROM cysania_CustomProperties p WHERE p.Identifier = Identifier AND LEFT(Path, CHAR_LENGTH(p.Path)) = p.Path
  ORDER BY CHAR_LENGTH(p.Path), p.CustomPropertyID//
CREATE PROCEDURE cysania_PropertyColumn_Create(IN identifier VARCHAR(64), IN title VARCHAR(64), IN Path VARCHAR(256), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(cx_IsCategory(Path), 0, 1);
  IF ReturnValue = 0 THEN INSERT INTO cysania_PropertyColumns (Identifier, Title, Path) VALUES (identifier, title, Path); END IF;
END//
CREATE PROCEDURE cysania_PropertyColumn_Delete(IN id INT)
BEGIN
  DELETE c FROM cysania_PropertyColumns c WHERE c.PropertyColumnID = id;
  UPDATE cysania_CustomProperties p SET p.PropertyColumnID = 0 WHERE p.PropertyColumnID = id;
END//
CREATE PROCEDURE cysania_PropertyColumn_Update(IN id INT, IN title VARCHAR(64))
  UPDATE cysania_PropertyColumns c SET c.Title = title WHERE c.PropertyColumnID = id//
CREATE PROCEDURE cysania_PropertyColumn_GetColumns(IN Path VARCHAR(256), IN Identifier VARCHAR(64))
  SELECT c.PropertyColumnID, c.Title, c.Path FROM cysania_PropertyColumns c
  WHERE c.Identifier = Identifier AND LEFT(Path, CHAR_LENGTH(c.Path)) = c.Path ORDER BY CHAR_LENGTH(c.Path), c.PropertyColumnID//

-- Permissions (a section takes, per role, the entry of its nearest section)
CREATE PROCEDURE cysania_Permission_AddPermission(IN RoleName VARCHAR(256), IN Path VARCHAR(256), IN PropertyNames LONGTEXT,
  IN PropertyValuesString LONGTEXT, IN PropertyValuesBinary LONGBLOB, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(EXISTS (SELECT 1 FROM cysania_Permissions p WHERE p.Path = Path AND p.RoleName = RoleName), 1,
    IF(NOT cx_IsCategory(Path), 2, IF(cx_IsRole(RoleName), 0, 3)));
  IF ReturnValue = 0 THEN
    INSERT INTO cysania_Permissions (RoleName, Path, PropertyNames, PropertyValuesString, PropertyValuesBinary)
    VALUES (RoleName, Path, PropertyNames, PropertyValuesString, COALESCE(PropertyValuesBinary, ''));
  END IF;
END//
CREATE PROCEDURE cysania_Permission_DeletePermission(IN permissionID INT)
  DELETE p FROM cysania_Permissions p WHERE p.PermissionID = permissionID//
CREATE PROCEDURE cysania_Permission_UpdatePermission(IN PermissionID INT, IN RoleName VARCHAR(256), IN Path VARCHAR(256),
  IN PropertyNames LONGTEXT, IN PropertyValuesString LONGTEXT, IN PropertyValuesBinary LONGBLOB, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(EXISTS (SELECT 1 FROM cysania_Permissions p WHERE p.Path = Path AND p.RoleName = RoleName
    AND p.PermissionID <> PermissionID), 1, IF(NOT cx_IsCategory(Path), 2, IF(cx_IsRole(RoleName), 0, 3)));
  IF ReturnValue = 0 THEN
    UPDATE cysania_Permissions p SET p.RoleName = RoleName, p.Path = Path, p.PropertyNames = PropertyNames,
      p.PropertyValuesString = PropertyValuesString, p.PropertyValuesBinary = COALESCE(PropertyValuesBinary, '')
    WHERE p.PermissionID = PermissionID;
  END IF;
END//
CREATE PROCEDURE cysania_Permission_GetPermissions(IN path VARCHAR(256))
  SELECT p.PermissionID, p.RoleName, p.Path, p.PropertyNames, p.PropertyValuesString, p.PropertyValuesBinary
  FROM cysania_Permissions p WHERE LEFT(path, CHAR_LENGTH(p.Path)) = p.Path AND NOT EXISTS (SELECT 1 FROM cysania_Permissions q
    WHERE q.RoleName = p.RoleName AND LEFT(path, CHAR_LENGTH(q.Path)) = q.Path AND CHAR_LENGTH(q.Path) > CHAR_LENGTH(p.Path))
  ORDER BY CHAR_LENGTH(p.Path) DESC, p.PermissionID//

-- Document types, type columns and a document's types
CREATE PROCEDURE cysania_DocumentTypes_CreateType(IN Name VARCHAR(32), IN Path VARCHAR(256), IN Description VARCHAR(256),
  IN typeColumnID INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(NOT cx_IsCategory(Path), 1, IF(EXISTS (SELECT 1 FROM cysania_Types t WHERE t.Name = Name
    AND (LEFT(t.Path, CHAR_LENGTH(Path)) = Path OR LEFT(Path, CHAR_LENGTH(t.Path)) = t.Path)), 2, 0));
  IF ReturnValue = 0 THEN
    INSERT INTO cysania_Types (Name, Path, Description, TypeColumnID) VALUES (Name, Path, Description, COALESCE(typeColumnID, 0));
  END IF;
END//
CREATE PROCEDURE cysania_DocumentTypes_DeleteType(IN typeID INT)
  DELETE t FROM cysania_Types t WHERE t.TypeID = typeID//
CREATE PROCEDURE cysania_DocumentTypes_UpdateType(IN TypeID INT, IN Name VARCHAR(32), IN Path VARCHAR(256), IN Description VARCHAR(256),
  IN typeColumnID INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(NOT cx_IsCategory(Path), 1, IF(EXISTS (SELECT 1 FROM cysania_Types t WHERE t.Name = Name AND t.TypeID <> TypeID
    AND (LEFT(t.Path, CHAR_LENGTH(Path)) = Path OR LEFT(Path, CHAR_LENGTH(t.Path)) = t.Path)), 2, 0));
  IF ReturnValue = 0 THEN
    UPDATE cysania_Types t SET t.Name = Name, t.Path = Path, t.Description = Description, t.TypeColumnID = COALESCE(typeColumnID, 0)
    WHERE t.TypeID = TypeID;
  END IF;
END//
CREATE PROCEDURE cysania_DocumentTypes_GetTypes(IN path VARCHAR(256))
  SELECT t.TypeID, t.Name, t.Path, t.Description, t.TypeColumnID FROM cysania_Types t
  WHERE LEFT(path, CHAR_LENGTH(t.Path)) = t.Path ORDER BY CHAR_LENGTH(t.Path), t.TypeID//
CREATE PROCEDURE cysania_DocumentsInTypes_AddDocumentToType(IN documentID CHAR(36), IN typeID INT)
  INSERT IGNORE INTO cysania_DocumentsInTypes (DocumentID, TypeID) VALUES (documentID, typeID)//
CREATE PROCEDURE cysania_DocumentsInTypes_ClearDocumentTypes(IN documentID CHAR(36))
  DELETE x FROM cysania_DocumentsInTypes x WHERE x.DocumentID = documentID//
CREATE PROCEDURE cysania_DocumentsInTypes_GetTypes(IN documentID CHAR(36))
  SELECT t.TypeID, t.Name, t.Path, t.Description, t.TypeColumnID FROM cysania_DocumentsInTypes x
  JOIN cysania_Types t ON t.TypeID = x.TypeID WHERE x.DocumentID = documentID ORDER BY t.TypeID//
CREATE PROCEDURE cysania_TypeColumn_Create(IN title VARCHAR(64), IN Path VARCHAR(256), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(cx_IsCategory(Path), 0, 1);
  IF ReturnValue = 0 THEN INSERT INTO cysania_TypeColumns (Title, Path) VALUES (title, Path); END IF;
END//
CREATE PROCEDURE cysania_TypeColumn_Delete(IN id INT)
BEGIN
  DELETE c FROM cysania_TypeColumns c WHERE c.TypeColumnID = id;
  UPDATE cysania_Types t SET t.TypeColumnID = 0 WHERE t.TypeColumnID = id;
END//
CREATE PROCEDURE cysania_TypeColumn_Update(IN id INT, IN title VARCHAR(64))
  UPDATE cysania_TypeColumns c SET c.Title = title WHERE c.TypeColumnID = id//
CREATE PROCEDURE cysania_TypeColumn_GetColumns(IN Path VARCHAR(256))
  SELECT c.TypeColumnID, c.Title, c.Path FROM cysania_TypeColumns c
  WHERE LEFT(Path, CHAR_LENGTH(c.Path)) = c.Path ORDER BY CHAR_LENGTH(c.Path), c.TypeColumnID//

-- Custom property controls (a control sits at its property's path)
CREATE PROCEDURE cysania_CustomPropertyControl_AddControl(IN CustomPropertyID INT, IN ControlXMLData LONGTEXT)
  INSERT INTO cysania_CustomPropertyControls (CustomPropertyID, ControlXMLData) VALUES (CustomPropertyID, ControlXMLData)//
CREATE PROCEDURE cysania_CustomPropertyControl_DeleteControl(IN ID INT)
  DELETE c FROM cysania_CustomPropertyControls c WHERE c.ID = ID//
CREATE PROCEDURE cysania_CustomPropertyControl_UpdateControl(IN ID INT, IN ControlXMLData LONGTEXT)
  UPDATE cysania_CustomPropertyControls c SET c.ControlXMLData = ControlXMLData WHERE c.ID = ID//
CREATE PROCEDURE cysania_CustomPropertyControl_GetControls(IN Path VARCHAR(256))
  SELECT c.ID AS id, p.Path AS path, c.CustomPropertyID, c.ControlXMLData FROM cysania_CustomPropertyControls c
  JOIN cysania_CustomProperties p ON p.CustomPropertyID = c.CustomPropertyID WHERE LEFT(Path, CHAR_LENGTH(p.Path)) = p.Path ORDER BY c.ID//

-- Rates
CREATE PROCEDURE cysania_RateItems_Create(IN ItemName VARCHAR(32), IN Path VARCHAR(256), IN Value INT, OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(cx_IsCategory(Path), 0, 1);
  IF ReturnValue = 0 THEN INSERT INTO cysania_RateItems (ItemName, Path, Value) VALUES (ItemName, Path, COALESCE(Value, 0)); END IF;
END//
CREATE PROCEDURE cysania_RateItems_Delete(IN RateItemID INT)
  DELETE r FROM cysania_RateItems r WHERE r.RateItemID = RateItemID//
CREATE PROCEDURE cysania_RateItems_Upate(IN RateItemID INT, IN ItemName VARCHAR(32), IN Value INT)
  UPDATE cysania_RateItems r SET r.ItemName = ItemName, r.Value = COALESCE(Value, 0) WHERE r.RateItemID = RateItemID//
CREATE PROCEDURE cysania_RateItems_GetRateItems(IN Path VARCHAR(256))
  SELECT r.RateItemID, r.ItemName, r.Path, r.Value FROM cysania_RateItems r
  WHERE LEFT(Path, CHAR_LENGTH(r.Path)) = r.Path ORDER BY CHAR_LENGTH(r.Path), r.RateItemID//
CREATE PROCEDURE cysania_Rate_Redressal(IN Path VARCHAR(256), IN Name VARCHAR(32), IN RateItemID INT, IN `value` INT)
BEGIN
  INSERT INTO cysania_DocumentRates (DocumentID, RateItemID, Quality)
    SELECT d.DocumentID, RateItemID, `value` FROM cysania_Documents d WHERE d.Path = Path AND d.Name = Name
  ON DUPLICATE KEY UPDATE Quality = cysania_DocumentRates.Quality + VALUES(Quality);
  UPDATE cysania_Documents d SET d.TotalRatings = d.TotalRatings + 1 WHERE d.Path = Path AND d.Name = Name;
END//
CREATE PROCEDURE cysania_Rate_GetDocumentRates(IN DocumentID CHAR(36))
  SELECT r.RateItemID, i.ItemName, r.Quality FROM cysania_DocumentRates r JOIN cysania_RateItems i ON i.RateItemID = r.RateItemID
  WHERE r.DocumentID = DocumentID ORDER BY r.RateItemID//

-- Polls
CREATE PROCEDURE cysania_PollItems_Create(IN DocumentID CHAR(36), IN PollItemName VARCHAR(64))
  INSERT INTO cysania_PollItems (DocumentID, PollItemName) VALUES (DocumentID, PollItemName)//
CREATE PROCEDURE cysania_PollItems_Delete(IN pollItemID INT)
  DELETE p FROM cysania_PollItems p WHERE p.PollItemID = pollItemID//
CREATE PROCEDURE cysania_PollItems_Update(IN pollItemID INT, IN pollItemName VARCHAR(64), IN pollItemValue INT)
  UPDATE cysania_PollItems p SET p.PollItemName = pollItemName, p.PollItemValue = COALESCE(pollItemValue, 0)
  WHERE p.PollItemID = pollItemID//
CREATE PROCEDURE cysania_Poll_GetResults(IN Path VARCHAR(256), IN documentName VARCHAR(32))
  SELECT p.PollItemID AS pollItemID, p.PollItemName AS pollItemName, p.PollItemValue AS pollItemValue FROM cysania_PollItems p
  JOIN cysania_Documents d ON d.DocumentID = p.DocumentID WHERE d.Path = Path AND d.Name = documentName ORDER BY p.PollItemID//

-- Sections
CREATE PROCEDURE cysania_Category_CreateCategory(IN Name VARCHAR(128), IN Path VARCHAR(256), IN PropertyNames LONGTEXT,
  IN PropertyValuesString LONGTEXT, IN PropertyValuesBinary LONGBLOB, OUT CategoryID CHAR(36), OUT ReturnValue INT)
BEGIN
  SET ReturnValue = IF(cx_IsCategory(Path), 1, IF(cx_IsCategory(cx_ParentPath(Path)), 0, 2));
  IF ReturnValue = 0 THEN
    SET CategoryID = UUID();
    INSERT INTO cysania_Categories (CategoryID, Name, Path, CreationDate, UpdateDate, PropertyNames, PropertyValuesString, PropertyValuesBinary)
    VALUES (CategoryID, Name, Path, cx_Now(), cx_Now(), PropertyNames, PropertyValuesString, COALESCE(PropertyValuesBinary, ''));
  END IF;
END//
CREATE PROCEDURE cysania_Category_DeleteCategory(IN Path VARCHAR(256))
  CALL cx_DeletePath(Path)//
CREATE PROCEDURE cysania_Category_UpdateCategory(IN Name VARCHAR(128), IN Path VARCHAR(256), IN PropertyNames LONGTEXT,
  IN PropertyValuesString LONGTEXT, IN PropertyValuesBinary LONGBLOB, IN CategoryID CHAR(36), OUT ReturnValue INT)
BEGIN
  DECLARE o VARCHAR(256) DEFAULT (SELECT c.Path FROM cysania_Categories c WHERE c.CategoryID = CategoryID);
  SET ReturnValue = IF(o IS NULL OR EXISTS (SELECT 1 FROM cysania_Categories c WHERE c.Path = Path AND c.CategoryID <> CategoryID)
    OR (LEFT(Path, CHAR_LENGTH(o)) = o AND Path <> o), 1, IF(cx_IsCategory(cx_ParentPath(Path)), 0, 2));
  IF ReturnValue = 0 THEN
    IF BINARY Path <> o THEN CALL cx_RePath(o, Path); END IF;
    UPDATE cysania_Categories c SET c.Name = Name, c.UpdateDate = cx_Now(), c.PropertyNames = PropertyNames,
      c.PropertyValuesString = PropertyValuesString, c.PropertyValuesBinary = COALESCE(PropertyValuesBinary, '')
    WHERE c.CategoryID = CategoryID;
  END IF;
END//
CREATE PROCEDURE cysania_Category_GetCategory(IN Path VARCHAR(256))
  SELECT c.CategoryID, c.Name, c.Path, c.CreationDate, c.UpdateDate, c.PropertyNames, c.PropertyValuesString, c.PropertyValuesBinary
  FROM cysania_Categories c WHERE c.Path = Path//
CREATE PROCEDURE cysania_Category_GetChildCategories(IN Path VARCHAR(256))
  SELECT c.CategoryID, c.Name, c.Path, c.CreationDate, c.UpdateDate, c.PropertyNames, c.PropertyValuesString, c.PropertyValuesBinary
  FROM cysania_Categories c WHERE LEFT(c.Path, CHAR_LENGTH(Path)) = Path AND c.Path <> Path
    AND LOCATE('/', c.Path, CHAR_LENGTH(Path) + 1) = CHAR_LENGTH(c.Path) ORDER BY c.Id//

-- Relationships
CREATE PROCEDURE cysania_Relationship_GetRelationships()
  SELECT r.PrimaryPath AS primaryPath, r.ForeignPath AS foreignPath FROM cysania_Relationships r ORDER BY r.Id//
CREATE PROCEDURE cysania_Relationship_DeletePrimaryRelationships(IN foreignPath VARCHAR(256))
  DELETE r FROM cysania_Relationships r WHERE r.ForeignPath = foreignPath//
CREATE PROCEDURE cysania_Relationship_Add(IN primaryPath VARCHAR(256), IN foreignPath VARCHAR(256))
  INSERT IGNORE INTO cysania_Relationships (PrimaryPath, ForeignPath) VALUES (primaryPath, foreignPath)//
CREATE PROCEDURE cysania_Relationship_Delete(IN primaryPath VARCHAR(256), IN foreignPath VARCHAR(256))
  DELETE r FROM cysania_Relationships r WHERE r.PrimaryPath = primaryPath AND r.ForeignPath = foreignPath//

-- Documents (lists hold the documents of the section itself; sortBy: SortDocumentsBy, sortOrder: 0 ascending, 1 descending)
CREATE PROCEDURE cx_Documents(IN p VARCHAR(256), IN t1 INT, IN t2 INT, IN t3 INT, IN t4 INT, IN u VARCHAR(256),
  IN pageIndex INT, IN pageSize INT, IN sortBy INT, IN sortOrder INT, OUT total INT)
BEGIN
  DECLARE b INT DEFAULT COALESCE(sortBy, 0);
  DECLARE s INT DEFAULT IF(COALESCE(sortOrder, 1) = 1, -1, 1);
  DECLARE n BIGINT DEFAULT GREATEST(COALESCE(pageSize, 0), 0);
  DECLARE o BIGINT DEFAULT GREATEST(COALESCE(pageIndex, 0), 0) * n;
  SELECT SQL_CALC_FOUND_ROWS v.* FROM cysania_vDocuments v WHERE v.Path = p AND (u IS NULL OR v.UserName = u)
    AND (t1 IS NULL OR EXISTS (SELECT 1 FROM cysania_DocumentsInTypes x WHERE x.DocumentID = v.DocumentID AND x.TypeID IN (t1, t2, t3, t4)))
  ORDER BY (CASE b WHEN 0 THEN TIMESTAMPDIFF(MICROSECOND, '1000-01-01', v.CreationDate) WHEN 1 THEN 0 WHEN 2 THEN v.TotalViews
    WHEN 3 THEN v.TotalRatings ELSE v.Id END) * s, CASE WHEN b = 1 AND s = 1 THEN v.Name END,
    CASE WHEN b = 1 AND s = -1 THEN v.Name END DESC, v.Id * s
  LIMIT o, n;
  SET total = FOUND_ROWS();
END//
CREATE PROCEDURE cysania_Document_CreateDocument(IN UserName VARCHAR(256), IN Name VARCHAR(32), IN Path VARCHAR(256), IN Subject VARCHAR(256),
  IN Content LONGTEXT, IN PropertyNames LONGTEXT, IN PropertyValuesString LONGTEXT, IN PropertyValuesBinary LONGBLOB,
  OUT DocumentID CHAR(36), OUT ReturnValue INT, IN ApplicationName VARCHAR(256))
BEGIN
  SET ReturnValue = IF(cx_IsCategory(Path), 0, 1);
  IF ReturnValue = 0 THEN
    SET DocumentID = UUID();
    INSERT INTO cysania_Documents (DocumentID, Path, Name, Subject, Content, UserName, CreationDate, UpdateDate, PropertyNames,
      PropertyValuesString, PropertyValuesBinary)
    VALUES (DocumentID, Path, Name, Subject, Content, UserName, cx_Now(), cx_Now(), PropertyNames, PropertyValuesString,
      COALESCE(PropertyValuesBinary, ''));
  END IF;
END//
CREATE PROCEDURE cysania_Document_DeleteDocument(IN DocumentID CHAR(36))
  DELETE d FROM cysania_Documents d WHERE d.DocumentID = DocumentID//
CREATE PROCEDURE cysania_Document_UpdateDocument(IN UserName VARCHAR(256), IN Name VARCHAR(32), IN Path VARCHAR(256), IN Subject VARCHAR(256),
  IN Content LONGTEXT, IN PropertyNames LONGTEXT, IN PropertyValuesString LONGTEXT, IN PropertyValuesBinary LONGBLOB,
  IN DocumentID CHAR(36), OUT ReturnValue INT, IN ApplicationName VARCHAR(256))
BEGIN
  SET ReturnValue = IF(NOT cx_IsCategory(Path), 1, IF(EXISTS (SELECT 1 FROM cysania_Documents d WHERE d.DocumentID = DocumentID), 0, -1));
  IF ReturnValue = 0 THEN
    UPDATE cysania_Documents d SET d.UserName = UserName, d.Name = Name, d.Path = Path, d.Subject = Subject, d.Content = Content,
      d.UpdateDate = cx_Now(), d.PropertyNames = PropertyNames, d.PropertyValuesString = PropertyValuesString,
      d.PropertyValuesBinary = COALESCE(PropertyValuesBinary, '')
    WHERE d.DocumentID = DocumentID;
  END IF;
END//
CREATE PROCEDURE cysania_Document_UpdateDocumentInfo(IN UserName VARCHAR(256), IN Name VARCHAR(32), IN Path VARCHAR(256),
  IN Subject VARCHAR(256), IN Content LONGTEXT, IN DocumentID CHAR(36), IN creationDate DATETIME(3), IN updateDate DATETIME(3),
  OUT ReturnValue INT, IN ApplicationName VARCHAR(256))
BEGIN
  SET ReturnValue = IF(NOT cx_IsCategory(Path), 1, IF(EXISTS (SELECT 1 FROM cysania_Documents d WHERE d.DocumentID = DocumentID), 0, -1));
  IF ReturnValue = 0 THEN
    UPDATE cysania_Documents d SET d.UserName = UserName, d.Name = Name, d.Path = Path, d.Subject = Subject, d.Content = Content,
      d.CreationDate = creationDate, d.UpdateDate = updateDate
    WHERE d.DocumentID = DocumentID;
  END IF;
END//
CREATE PROCEDURE cysania_Document_GetDocument(IN Path VARCHAR(256), IN Name VARCHAR(32))
  SELECT v.* FROM cysania_vDocuments v WHERE v.Path = Path AND v.Name = Name//
CREATE PROCEDURE cysania_Document_GetAllDocuments(IN Path VARCHAR(256))
BEGIN
  DECLARE t INT;
  CALL cx_Documents(Path, NULL, NULL, NULL, NULL, NULL, 0, 2147483647, 0, 1, t);
END//
CREATE PROCEDURE cysania_Document_GetDocumentsByPath(IN Path VARCHAR(256), IN pageIndex INT, IN pageSize INT, IN sortBy INT,
  IN sortOrder INT, OUT ReturnValue INT)
  CALL cx_Documents(Path, NULL, NULL, NULL, NULL, NULL, pageIndex, pageSize, sortBy, sortOrder, ReturnValue)//
CREATE PROCEDURE cysania_Document_GetDocumentsByType(IN Path VARCHAR(256), IN pageIndex INT, IN pageSize INT, IN sortBy INT,
  IN sortOrder INT, IN typeID INT, OUT ReturnValue INT)
  CALL cx_Documents(Path, typeID, NULL, NULL, NULL, NULL, pageIndex, pageSize, sortBy, sortOrder, ReturnValue)//
CREATE PROCEDURE cysania_Document_GetDocumentsByTypes(IN Path VARCHAR(256), IN pageIndex INT, IN pageSize INT, IN sortBy INT,
  IN sortOrder INT, IN typeID1 INT, IN typeID2 INT, IN typeID3 INT, IN typeID4 INT, OUT ReturnValue INT)
  CALL cx_Documents(Path, typeID1, typeID2, typeID3, typeID4, NULL, pageIndex, pageSize, sortBy, sortOrder, ReturnValue)//
CREATE PROCEDURE cysania_Document_FindDocumentsByUserName(IN Path VARCHAR(256), IN pageIndex INT, IN pageSize INT,
  IN userName VARCHAR(256), OUT ReturnValue INT)
  CALL cx_Documents(Path, NULL, NULL, NULL, NULL, userName, pageIndex, pageSize, 0, 1, ReturnValue)//

-- Indexer: documents of a path created or changed since the last indexing; indexed documents since deleted, changed or moved away
CREATE PROCEDURE cysania_Document_GetIndexDocuments(IN Path VARCHAR(256), IN lastIndexCompleted DATETIME(3),
  OUT lastIndexDocumentDate DATETIME(3))
BEGIN
  DECLARE l DATETIME(3) DEFAULT COALESCE(lastIndexCompleted, '1000-01-01');
  SET lastIndexDocumentDate = COALESCE((SELECT MAX(GREATEST(d.CreationDate, d.UpdateDate)) FROM cysania_Documents d
    WHERE LEFT(d.Path, CHAR_LENGTH(Path)) = Path AND (d.CreationDate > l OR d.UpdateDate > l)), lastIndexCompleted);
  INSERT INTO cysania_IndexRuns (IndexCategoryPath, LastIndexDate) VALUES (Path, lastIndexDocumentDate)
    ON DUPLICATE KEY UPDATE LastIndexDate = VALUES(LastIndexDate);
  SELECT v.* FROM cysania_vDocuments v WHERE LEFT(v.Path, CHAR_LENGTH(Path)) = Path AND (v.CreationDate > l OR v.UpdateDate > l)
  ORDER BY v.CreationDate, v.Id;
END//
CREATE PROCEDURE cysania_Indexer_AddDocument(IN DocumentID CHAR(36), IN indexCategoryPath VARCHAR(256))
  INSERT IGNORE INTO cysania_IndexedDocuments (DocumentID, IndexCategoryPath) VALUES (DocumentID, indexCategoryPath)//
CREATE PROCEDURE cysania_Indexer_RemoveDocuments(IN DeletedDateTime DATETIME(3), IN indexCategoryPath VARCHAR(256))
  DELETE i FROM cysania_IndexedDocuments i LEFT JOIN cysania_Documents d ON d.DocumentID = i.DocumentID
  WHERE i.IndexCategoryPath = indexCategoryPath AND (d.DocumentID IS NULL OR d.UpdateDate > DeletedDateTime
    OR LEFT(d.Path, CHAR_LENGTH(indexCategoryPath)) <> indexCategoryPath)//
CREATE PROCEDURE cysania_Indexer_GetDeletedDocuments(IN indexCategoryPath VARCHAR(256), IN DeletedDateTime DATETIME(3))
BEGIN
  DECLARE t DATETIME(3) DEFAULT COALESCE(DeletedDateTime,
    (SELECT r.LastIndexDate FROM cysania_IndexRuns r WHERE r.IndexCategoryPath = indexCategoryPath));
  SELECT i.DocumentID FROM cysania_IndexedDocuments i LEFT JOIN cysania_Documents d ON d.DocumentID = i.DocumentID
  WHERE i.IndexCategoryPath = indexCategoryPath AND (d.DocumentID IS NULL OR d.UpdateDate > t
    OR LEFT(d.Path, CHAR_LENGTH(indexCategoryPath)) <> indexCategoryPath);
  IF DeletedDateTime IS NULL THEN CALL cysania_Indexer_RemoveDocuments(t, indexCategoryPath); END IF;
END//

-- View counts by date
CREATE PROCEDURE cysania_Documents_SaveHits(IN Path VARCHAR(256), IN Name VARCHAR(32), IN counter INT)
BEGIN
  INSERT INTO cysania_Views (DocumentID, ViewDate, ViewCount)
    SELECT d.DocumentID, CURDATE(), counter FROM cysania_Documents d WHERE d.Path = Path AND d.Name = Name
  ON DUPLICATE KEY UPDATE ViewCount = cysania_Views.ViewCount + VALUES(ViewCount);
  UPDATE cysania_Documents d SET d.TotalViews = d.TotalViews + counter WHERE d.Path = Path AND d.Name = Name;
END//
CREATE PROCEDURE cysania_Document_GetViewCount(IN documentID CHAR(36), IN start DATETIME(3), IN `end` DATETIME(3))
  SELECT CAST(COALESCE(SUM(v.ViewCount), 0) AS INT) AS ViewCount FROM cysania_Views v
  WHERE v.DocumentID = documentID AND v.ViewDate >= DATE(start) AND v.ViewDate < `end`//
DELIMITER ;
