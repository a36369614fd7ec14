/*
 * Implements the SQL Server data layer behind DataProvider for categories, documents, custom
 * properties, permissions, types, rates, polls, relationships, indexing and hit counts. Each data
 * method builds a fresh connection from the configured connection string and calls one stored
 * procedure whose name is the database owner prefix plus a fixed name. It then maps the results
 * back onto the framework's objects, using either reader rows or the procedure's int return code.
 * The connection string and owner prefix are read once per instance and are the only state the
 * methods share. Write methods that can fail in the database read the return code through
 * GetReturnValue and turn known codes into exceptions or a false result. Read methods stream rows
 * from a SqlDataReader into a new typed collection, usually through the Populate...FromIDataReader
 * mapping methods.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Security.Permissions;
using System.IO;
using System.Configuration;

using Cysania.Framework.Providers;
using Cysania.FileSystem;
using Cysania.Security;
using Cysania.Custom;
using Cysania.Polls;
using Cysania.Rates;
using Cysania.Custom.CustomPropertyControl;
using Cysania.Security.Permissions;

namespace  Cysania.Data
{
    /// <summary>
    /// SQL Server方式的数据库访问层。注意：数据库类型和程序集的配置在Web.Config中属性providers下的相应项中。
    /// </summary>
    internal class SqlDataProvider : DataProvider
    {
        /// <summary>
        /// Schema prefix that always ends in a dot once the constructor has run, and is prepended
        /// to every stored procedure name. For example "dbo." + "cysania_Document_GetDocument"
        /// gives "dbo.cysania_Document_GetDocument".
        /// </summary>
        private string _databaseOwner;
        /// <summary>
        /// Read once in the constructor. GetSqlConnection builds a new connection from it on every
        /// call, so changing the configuration later does not affect an existing instance.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Field initializers run before the constructor body, so this configuration is already
        /// loaded when the constructor looks up the default provider. It can use providerType even
        /// though that field is declared below, because providerType is a const and is fixed at
        /// compile time.
        /// </summary>
        private ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(providerType);
        /// <summary>
        /// Section key that selects which provider configuration GetProviderConfiguration returns;
        /// this class reads the entries for data providers.
        /// </summary>
        private const string providerType = "data";

        /// <summary>
        /// Constructs a SqlDataProvider object.
        /// </summary>
        public SqlDataProvider()
        {
            // Looks up the provider entry named by DefaultProvider. Its Attributes hold the
            // connection string name and the database owner that the next lines read.
            Provider provider = (Provider)_providerConfiguration.Providers[_providerConfiguration.DefaultProvider];
            // The connectionStringName attribute is a key into the application's connectionStrings
            // section, not the connection string itself. If no entry has that name, the
            // ConnectionStrings indexer returns null and reading ConnectionString throws, so
            // construction fails.
            _connectionString = ConfigurationManager.ConnectionStrings[provider.Attributes["connectionStringName"]].ConnectionString;
            _databaseOwner = provider.Attributes["databaseOwner"];
            // Normalizes the owner so that plain concatenation gives a qualified name. A null or
            // empty attribute becomes "dbo.", "sales" becomes "sales.", and "sales." is kept
            // unchanged.
            if (String.IsNullOrEmpty(_databaseOwner))
                _databaseOwner = "dbo.";
            else
                if (!_databaseOwner.EndsWith("."))
                    _databaseOwner += ".";
        }

        /// <summary>
        /// Returns a new, unopened connection on each call. The caller opens it and is responsible
        /// for closing it, which every method here does through a using block or a finally block.
        /// </summary>
        protected SqlConnection GetSqlConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Connection string resolved in the constructor. GetSqlConnection reads it through this
        /// property.
        /// </summary>
        public string ConnectionString
        {
            get { return _connectionString; }
        }

        /// <summary>
        /// Owner prefix with its trailing dot. Every command name below starts with it.
        /// </summary>
        public string DatabaseOwner
        {
            get { return _databaseOwner; }
        }

        #region private methods
        private int GetReturnValue(SqlCommand cmd)
        {
            foreach (SqlParameter p in cmd.Parameters)
            {
                // DBNull.Value is not null, but it fails the is int test. An unset return value
                // therefore falls through to the -1 result rather than causing a cast error.
                if (p.Direction == ParameterDirection.ReturnValue && p.Value != null && p.Value is int)
                {
                    return (int)p.Value;
                }
            }
            // Sentinel for "no int return value found". CreateDocument and both UpdateDocument
            // methods treat -1 as an unknown error, so a procedure that itself returns -1 is
            // indistinguishable from this case.
            return -1;
        }

        #endregion

        #region Custom

        /// <summary>
        /// 向某一栏目下添加自定义属性
        /// </summary>
        /// <param name="property"></param>
        public override void AddCustomProperty(CustomProperty property,string identifier)
        {
            // Inserts a custom property definition for the given identifier under the category at
            // property.Path. Return code 1 (category missing) and code 2 (name already used below
            // that category) become exceptions. Every other code is treated as success.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomProperty_AddCustomProperty", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // Strings longer than a parameter's declared size are cut to that size when sent.
                // The limits here are 64 for identifier and name and 256 for path, default value
                // and type name, and they bound what can be stored.
                cmd.Parameters.Add("@identifier", SqlDbType.NVarChar, 64).Value = identifier;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 64).Value = property.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = property.Path;
                // Convert.ToString turns a null DefaultValue into an empty string and any other
                // value into its ToString text. The default is therefore always stored as text,
                // whatever PropertyType is.
                cmd.Parameters.Add("@DefaultValue", SqlDbType.NVarChar, 256).Value = Convert.ToString(property.DefaultValue);
                // Keeps the assembly-qualified name up to, but not including, its second comma,
                // which drops the version, culture and key token. For "System.Int32, mscorlib,
                // Version=…, Culture=…, PublicKeyToken=…" the first comma is at index 12. The
                // second search starts at 13 and finds the comma after mscorlib at 22, so the
                // value sent is "System.Int32, mscorlib".
                cmd.Parameters.Add("@FullTypeName", SqlDbType.NVarChar, 256).Value = property.PropertyType.AssemblyQualifiedName.Substring(0, property.PropertyType.AssemblyQualifiedName.IndexOf(",", property.PropertyType.AssemblyQualifiedName.IndexOf(",") + 1));
                // Stored as the enum member's name, not its numeric value. Renaming a SerializeAs
                // member therefore changes the text written to the database.
                cmd.Parameters.Add("@SerializeAs", SqlDbType.NVarChar, 16).Value = property.SerializeAs.ToString();
                // Links the property to a property column by ID. The value is sent as-is, with no
                // lookup done here.
                cmd.Parameters.Add("@PropertyColumnID", SqlDbType.Int).Value = property.PropertyColumnID;

                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 256).Value = property.Description;
                // Format string stored alongside the property, up to 256 characters.
                cmd.Parameters.Add("@PropertyValueFormatString", SqlDbType.NVarChar, 256).Value = property.PropertyValueFormatString;

                // 索引属性
                cmd.Parameters.Add("@IsIndexField", SqlDbType.Bit).Value = property.IsIndexField;
                // The four flags from IndexedFieldInfo are sent even when IsIndexField is false.
                // property.IndexedFieldInfo is dereferenced directly, so it must not be null.
                cmd.Parameters.Add("@IsStored", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsStored;
                cmd.Parameters.Add("@IsIndexed", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsIndexed;
                cmd.Parameters.Add("@IsTokenized", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsTokenized;
                cmd.Parameters.Add("@IsTermVectorStored", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsTermVectorStored;

                // Declares a slot for the procedure's RETURN code. SqlClient fills ReturnValue
                // parameters after execution, and GetReturnValue reads the value back.
                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                // cmd.Connection is the same object as cn. Opening it here opens the connection
                // that the using block will dispose.
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                int ret = GetReturnValue(cmd);
                // Checked right after execution. Throwing here skips the explicit Close below, but
                // leaving the using block still disposes and closes the connection.
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", property.Path));
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：该自定义属性名称 {0} 在栏目 {1} 下的下级已存在。", property.Name, property.Path));
                cmd.Connection.Close();
            }
        }

        public override void DeleteCustomProperty(int customPropertyID)
        {
            // Removes one custom property by its ID. No return parameter is declared, so this
            // method does not report whether a row matched.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomProperty_DeleteCustomProperty", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@customPropertyID", SqlDbType.Int).Value = customPropertyID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdateCustomProperty(CustomProperty property)
        {
            // Uses the same parameter list and return-code handling as AddCustomProperty. The
            // difference is that the row is addressed by CustomPropertyID and no identifier is
            // sent. A change to one parameter list usually needs the same change in the other.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomProperty_UpdateCustomProperty", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@CustomPropertyID", SqlDbType.Int).Value = property.CustomPropertyID;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 64).Value = property.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = property.Path;
                cmd.Parameters.Add("@DefaultValue", SqlDbType.NVarChar, 256).Value = Convert.ToString(property.DefaultValue);
                // Same cut at the second comma as in AddCustomProperty. If the name has fewer than
                // two commas, IndexOf returns -1 and Substring throws before anything is sent.
                cmd.Parameters.Add("@FullTypeName", SqlDbType.NVarChar, 256).Value = property.PropertyType.AssemblyQualifiedName.Substring(0, property.PropertyType.AssemblyQualifiedName.IndexOf(",", property.PropertyType.AssemblyQualifiedName.IndexOf(",") + 1));
                cmd.Parameters.Add("@SerializeAs", SqlDbType.NVarChar, 16).Value = property.SerializeAs.ToString();
                cmd.Parameters.Add("@PropertyColumnID", SqlDbType.Int).Value = property.PropertyColumnID;

                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 256).Value = property.Description;
                cmd.Parameters.Add("@PropertyValueFormatString", SqlDbType.NVarChar, 256).Value = property.PropertyValueFormatString;

                // 索引属性
                cmd.Parameters.Add("@IsIndexField", SqlDbType.Bit).Value = property.IsIndexField;
                cmd.Parameters.Add("@IsStored", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsStored;
                cmd.Parameters.Add("@IsIndexed", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsIndexed;
                cmd.Parameters.Add("@IsTokenized", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsTokenized;
                cmd.Parameters.Add("@IsTermVectorStored", SqlDbType.Bit).Value = property.IndexedFieldInfo.IsTermVectorStored;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                // Code 1 reports that the category at property.Path is missing. Code 2 reports a
                // duplicate name below that category. Any other code is accepted.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", property.Path));
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：该自定义属性名称 {0} 在栏目 {1} 下的下级已存在。", property.Name, property.Path));
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 获取某一栏目继承下来的自定义属性
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public override CustomPropertyCollection GetCustomProperties(string path,string identifier)
        {
            // Reads the custom properties for path and identifier into a new collection. When no
            // rows match, the result is an empty collection, never null.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomProperty_GetCustomProperties", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // No size is given, so SqlClient sizes the parameter from the actual string length
                // instead of truncating.
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar).Value = path;
                cmd.Parameters.Add("@Identifier", SqlDbType.NVarChar).Value = identifier;

                cmd.Connection.Open();
                CustomPropertyCollection customProperties = new CustomPropertyCollection();
                // SingleResult asks only for the first result set. CloseConnection closes cn when
                // the reader closes, so the later cn.Close() call is a harmless repeat.
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        customProperties.Add(PopulateCustomPropertyFromIDataReader(rdr));

                    rdr.Close();
                }

                cn.Close();
                return customProperties;
            }
        }


        #endregion

        #region PropertyColumn

        public override void CreatePropertyColumn(PropertyColumn column, string identifier)
        {
            // Creates a property column titled column.Title under column.Path for the given
            // identifier. Only return code 1 (category missing) is checked; any other code counts
            // as success.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PropertyColumn_Create", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@identifier", SqlDbType.NVarChar, 64).Value = identifier;
                cmd.Parameters.Add("@title", SqlDbType.NVarChar, 64).Value = column.Title;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = column.Path;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // The return code is read before Close. If it is 1, the exception leaves the using
                // block, which still closes the connection.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", column.Path));
                cmd.Connection.Close();
            }
        }

        public override void DeletePropertyColumn(int propertyColumnID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a property column by the ID sent as @id. No return code is read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PropertyColumn_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@id", SqlDbType.Int).Value = propertyColumnID;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdatePropertyColumn(PropertyColumn column)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Only the title can change. Path and identifier are not sent, so this call cannot
                // move a column to another category or identifier.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PropertyColumn_Update", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@id", SqlDbType.Int).Value = column.Id;
                cmd.Parameters.Add("@title", SqlDbType.NVarChar, 64).Value = column.Title;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override PropertyColumnCollection GetPropertyColumns(string path, string identifier)
        {
            // Follows the same reader pattern as GetCustomProperties. There is one result set,
            // each row is mapped by PopulatePropertyColumnFromIDataReader, and the collection is
            // empty when nothing matches.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PropertyColumn_GetColumns", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar).Value = path;
                cmd.Parameters.Add("@Identifier", SqlDbType.NVarChar).Value = identifier;

                cmd.Connection.Open();

                PropertyColumnCollection columns = new PropertyColumnCollection();

                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        columns.Add(PopulatePropertyColumnFromIDataReader(rdr));

                    rdr.Close();
                }
                cn.Close();
                return columns;
            }
        }

        #endregion

        #region Permission

        public override void AddPermission(PermissionInfo permissionInfo)
        {
            // 序列化值
            string propertyNames = string.Empty, propertyValuesString = string.Empty;
            // Will hold the serialized property values. Names and string values are sent as NText
            // and binary values as an Image blob, matching the three parameters added below.
            byte[] propertyValuesBinary = null;
            // At least one property value is required. An empty set throws before any connection
            // is created, so nothing reaches the database.
            if (permissionInfo.PropertyValues.Count > 0)
                CustomHelper.PrepareDataForSaving(ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, permissionInfo.PropertyValues);
            else
                throw new Exception("必须指明你要设置的权限的值");

            // Uses try/finally instead of using. cn stays null if GetSqlConnection throws, and the
            // finally block closes the connection whenever it was created, including when a
            // return-code exception is thrown.
            SqlConnection cn = null;
            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Permission_AddPermission", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // 希望设置的权限
                cmd.Parameters.Add("@RoleName", SqlDbType.NVarChar, 256).Value = permissionInfo.RoleName;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = permissionInfo.Path;

                // These three values come from PrepareDataForSaving and are only meaningful
                // together, as names plus matching string and binary data.
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = propertyNames;
                cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = propertyValuesString;
                cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = propertyValuesBinary;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // Code 1 means this role already has a permission on this category. Code 2 means
                // the category is missing and code 3 means the role is missing. All three throw.
                // Any other value, including -1, is accepted as success.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(string.Format("错误提示：同一栏目同一角色的权限只允许出现一次"));
                if (ret == 2)
                    throw new Exception(string.Format("错误提示：栏目 {0} 不存在，请先创建该栏目。", permissionInfo.Path));
                if (ret == 3)
                    throw new Exception(string.Format("错误提示：角色 {0} 不存在，请先创建该角色。", permissionInfo.RoleName));
                cmd.Connection.Close();
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }
        }

        public override void DeletePermission(int permissionID)
        {
            // Deletes one permission by ID. No return code is read, so a missing ID is not
            // reported.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Permission_DeletePermission", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@permissionID", SqlDbType.Int).Value = permissionID;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdatePermission(PermissionInfo permission)
        {
            // 序列化值
            string propertyNames = string.Empty, propertyValuesString = string.Empty;
            byte[] propertyValuesBinary = null;
            // Uses the same serialization and empty-set check as AddPermission. With no property
            // values, it throws before a connection exists.
            if (permission.PropertyValues.Count > 0)
                CustomHelper.PrepareDataForSaving(ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, permission.PropertyValues);
            else
                throw new Exception("必须指明你要设置的权限的值");

            SqlConnection cn = null;
            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Permission_UpdatePermission", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // 希望设置的权限
                cmd.Parameters.Add("@PermissionID", SqlDbType.Int).Value = permission.PermissionID;
                cmd.Parameters.Add("@RoleName", SqlDbType.NVarChar, 256).Value = permission.RoleName;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = permission.Path;

                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = propertyNames;
                cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = propertyValuesString;
                cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = propertyValuesBinary;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // Uses the same three codes and messages as AddPermission. Code 1 again reports
                // that a role may have only one permission per category.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(string.Format("错误提示：同一栏目同一角色的权限只允许出现一次"));
                if (ret == 2)
                    throw new Exception(string.Format("错误提示：栏目 {0} 不存在，请先创建该栏目。", permission.Path));
                if (ret == 3)
                    throw new Exception(string.Format("错误提示：角色 {0} 不存在，请先创建该角色。", permission.RoleName));
                cmd.Connection.Close();
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }
        }

        /// <summary>
        /// 获取某个栏目下所有权限设置
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public override PermissionCollection GetPermissions(string path)
        {
            // Loads every permission row for the category at path into a new collection. An empty
            // collection means none matched.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Permission_GetPermissions", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@path", SqlDbType.NVarChar).Value = path;

                cmd.Connection.Open();

                PermissionCollection permissions = new PermissionCollection();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        permissions.Add(PopulatePermissionsFromIDataReader(rdr));

                    rdr.Close();
                }
                cn.Close();
                return permissions;
            }
        }

        #endregion

        #region Type

        public override void CreateDocumentType(TypeInfo type)
        {
            // Creates a document type whose name is cut to 32 characters. TypeColumnID is sent
            // unchanged.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentTypes_CreateType", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = type.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = type.Path;
                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 256).Value = type.Description;
                cmd.Parameters.Add("@typeColumnID", SqlDbType.Int).Value = type.TypeColumnID;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                // Code 1 means the category at type.Path is missing. Code 2 means the type name
                // already exists below it. Other codes are success.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", type.Path));
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：该文档类型名称 {0} 在栏目 {1} 下的下级已存在。", type.Name, type.Path));
                cmd.Connection.Close();
            }
        }

        public override void DeleteDocumentType(int typeID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a type by ID. This call does not touch any links created by
                // AddDocumentToType.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentTypes_DeleteType", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@typeID", SqlDbType.Int).Value = typeID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdateDocumentType(TypeInfo type)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Same checks as CreateDocumentType, but the row is addressed by TypeID. Name,
                // path, description and type column are all sent again.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentTypes_UpdateType", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@TypeID", SqlDbType.Int).Value = type.TypeID;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = type.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = type.Path;
                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 256).Value = type.Description;
                cmd.Parameters.Add("@typeColumnID", SqlDbType.Int).Value = type.TypeColumnID;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", type.Path));
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：该文档类型名称 {0} 在栏目 {1} 下的下级已存在。", type.Name, type.Path));
                cmd.Connection.Close();
            }
        }

        public override TypeCollection GetTypes(string path)
        {
            // Reads the types for a category path. Each row is mapped by
            // PopulateTypeFromIDataReader, the same mapper GetTypesForDocument uses.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentTypes_GetTypes", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@path", SqlDbType.NVarChar).Value = path;

                cmd.Connection.Open();
                TypeCollection types = new TypeCollection();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        types.Add(PopulateTypeFromIDataReader(rdr));

                    rdr.Close();
                }
                cn.Close();
                return types;
            }
        }


        public override void AddDocumentToType(Guid documentID, int typeID)
        {
            // Links a document, by its Guid, to one type ID per call. ClearDocumentTypes takes
            // only the document ID.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentsInTypes_AddDocumentToType", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@documentID", SqlDbType.UniqueIdentifier).Value = documentID;
                cmd.Parameters.Add("@typeID", SqlDbType.Int).Value = typeID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void ClearDocumentTypes(Guid documentID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Sends only the document ID, so the command is not limited to any single type.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentsInTypes_ClearDocumentTypes", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@documentID", SqlDbType.UniqueIdentifier).Value = documentID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override TypeCollection GetTypesForDocument(Guid documentID)
        {
            // The collection is created before the using block and returned after it, so the
            // connection is already disposed when the caller receives the result.
            TypeCollection types = new TypeCollection();
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_DocumentsInTypes_GetTypes", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@documentID", SqlDbType.UniqueIdentifier).Value = documentID;

                // Opens cn directly rather than through cmd.Connection. Both refer to the same
                // connection.
                cn.Open();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        types.Add(PopulateTypeFromIDataReader(rdr));

                    rdr.Close();
                }
                cn.Close();
            }

            return types;

        }

        #endregion

        #region CustomPropertyControl

        public override void AddCustomPropertyControl(CustomPropertyControlInfo controlInfo)
        {
            // Stores a control definition for a custom property. ControlXMLData is sent as NText
            // with no length, so the XML text is passed whole.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomPropertyControl_AddControl", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@CustomPropertyID", SqlDbType.Int).Value = controlInfo.CustomPropertyID;
                cmd.Parameters.Add("@ControlXMLData", SqlDbType.NText).Value = controlInfo.ControlXMLData;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void DeleteCustomPropertyControl(int customPropertyControlID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a control by the ID sent as @ID. No return code is read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomPropertyControl_DeleteControl", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@ID", SqlDbType.Int).Value = customPropertyControlID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdateCustomPropertyControl(CustomPropertyControlInfo controlInfo)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Only ControlXMLData changes, addressed by controlInfo.ID. CustomPropertyID is
                // not sent, so the control stays bound to the same property.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomPropertyControl_UpdateControl", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@ID", SqlDbType.Int).Value = controlInfo.ID;
                cmd.Parameters.Add("@ControlXMLData", SqlDbType.NText).Value = controlInfo.ControlXMLData;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override CustomPropertyControlCollection GetCustomPropertyControls(string path)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_CustomPropertyControl_GetControls", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar).Value = path;

                cmd.Connection.Open();
                CustomPropertyControlCollection controls = new CustomPropertyControlCollection();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    // Maps rows inline instead of through a Populate method, so the columns id,
                    // path, CustomPropertyID and ControlXMLData must be present. Convert.ToInt32
                    // throws on a DBNull ID. Convert.ToString turns a DBNull path or XML into an
                    // empty string.
                    while (rdr.Read())
                    {
                        CustomPropertyControlInfo c = new CustomPropertyControlInfo();
                        c.ID = Convert.ToInt32(rdr["id"]);
                        c.Path = Convert.ToString(rdr["path"]);
                        c.CustomPropertyID = Convert.ToInt32(rdr["CustomPropertyID"]);
                        c.ControlXMLData = Convert.ToString(rdr["ControlXMLData"]);
                        controls.Add(c);
                    }

                    rdr.Close();
                }
                cn.Close();
                return controls;
            }
        }
        #endregion

        #region Rate

        public override void CreateRateItem(string path, string rateName, int value)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Creates a rating item named rateName with an integer value under path. Only code
                // 1 (category missing) is checked.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_RateItems_Create", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // Item names are cut to 32 characters. The path can be up to 256.
                cmd.Parameters.Add("@ItemName", SqlDbType.NVarChar, 32).Value = rateName;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@Value", SqlDbType.Int).Value = value;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", path));

                cmd.Connection.Close();
            }
        }

        public override void DeleteRateItem(int rateItemID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a rating item by ID. No return code is read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_RateItems_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@RateItemID", SqlDbType.Int).Value = rateItemID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdateRateItem(Rate rateItem)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Renames an item and changes its value by RateItemID. The path is not sent and no
                // return code is read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_RateItems_Upate", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@RateItemID", SqlDbType.Int).Value = rateItem.RateItemID;
                cmd.Parameters.Add("@ItemName", SqlDbType.NVarChar, 32).Value = rateItem.ItemName;
                cmd.Parameters.Add("@Value", SqlDbType.Int).Value = rateItem.Value;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override RateCollection GetRateItems(string path)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Reads the rating items defined for a category path, each mapped by
                // PopulateRateItemFromIDataReader.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_RateItems_GetRateItems", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;

                cmd.Connection.Open();
                RateCollection rates = new RateCollection();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        rates.Add(PopulateRateItemFromIDataReader(rdr));
                    rdr.Close();
                }

                cn.Close();
                return rates;
            }
        }

        public override void RedressalRate(int rateID, string path, string documentName, int quality)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Records a rating of quality against the item rateID for the document identified
                // by path and name. GetDocumentRates takes the document's Guid instead.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Rate_Redressal", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = documentName;
                cmd.Parameters.Add("@RateItemID", SqlDbType.Int).Value = rateID;
                cmd.Parameters.Add("@value", SqlDbType.Int).Value = quality;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override DocumentRateCollection GetDocumentRates(Guid documentID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Reads the ratings recorded for one document into a new collection. An empty
                // collection means there are none.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Rate_GetDocumentRates", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = documentID;

                cmd.Connection.Open();
                DocumentRateCollection rates = new DocumentRateCollection();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        rates.Add(PopulateDocumentRateFromIDataReader(rdr));
                    rdr.Close();

                }

                cn.Close();
                return rates;
            }
        }

        #endregion

        #region Polls

        public override void CreatePollItem(PollItem poll, Guid documentID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Adds a poll option to a document, sending only its title. poll.Value is sent by
                // UpdatePollItem, not here.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PollItems_Create", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = documentID;
                cmd.Parameters.Add("@PollItemName", SqlDbType.NVarChar, 64).Value = poll.Title;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void DeletePollItem(int pollItemID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a poll option by ID. No return code is read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PollItems_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@pollItemID", SqlDbType.Int).Value = pollItemID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdatePollItem(PollItem poll)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Updates a poll option's title and its value by PollItemID. No return code is
                // read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_PollItems_Update", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@pollItemID", SqlDbType.Int).Value = poll.PollItemID;
                cmd.Parameters.Add("@pollItemName", SqlDbType.NVarChar, 64).Value = poll.Title;
                cmd.Parameters.Add("@pollItemValue", SqlDbType.Int).Value = poll.Value;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override PollItemCollection GetPollResults(string path, string documentName)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Finds the document by category path plus a name of up to 32 characters, rather
                // than by Guid, and reads its poll options with their values.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Poll_GetResults", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@documentName", SqlDbType.NVarChar, 32).Value = documentName;

                cmd.Connection.Open();
                PollItemCollection polls = new PollItemCollection();
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        polls.Add(PopulatePollFromIDataReader(rdr));

                    rdr.Close();
                }

                cn.Close();
                return polls;
            }
        }

        #endregion

        #region TypeColumn

        public override void CreateTypeColumn(TypeColumn column)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Creates a type column under column.Path. Code 1 (category missing) throws and
                // other codes succeed, the same as for property columns.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_TypeColumn_Create", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@title", SqlDbType.NVarChar, 64).Value = column.Title;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = column.Path;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：该栏目 {0} 不存在，请先创建栏目。", column.Path));
                cmd.Connection.Close();
            }
        }

        public override void DeleteTypeColumn(int typeColumnID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a type column by the ID sent as @id. No return code is read.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_TypeColumn_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@id", SqlDbType.Int).Value = typeColumnID;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override void UpdateTypeColumn(TypeColumn column)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Changes only the title, addressed by column.ID. The path is not sent.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_TypeColumn_Update", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@id", SqlDbType.Int).Value = column.ID;
                cmd.Parameters.Add("@title", SqlDbType.NVarChar, 64).Value = column.Title;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        public override TypeColumnCollection GetTypeColumns(string path)
        {
            // Reads the type columns for a category path, each mapped by
            // PopulateTypeColumnFromIDataReader.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_TypeColumn_GetColumns", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar).Value = path;

                cmd.Connection.Open();

                TypeColumnCollection columns = new TypeColumnCollection();

                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                {
                    while (rdr.Read())
                        columns.Add(PopulateTypeColumnFromIDataReader(rdr));

                    rdr.Close();
                }
                cn.Close();
                return columns;
            }
        }
        #endregion

        #region Category

        /// <summary>
        /// 创建一个栏目
        /// </summary>
        /// <param name="category">栏目信息</param>
        /// <returns>返回操作状态，true表示成功，否则失败</returns>
        public override bool CreateCategory(CategoryBase category)
        {
            // Creates a category and, on success, writes the new Guid back onto the caller's
            // object. Return code 2 throws, code 1 returns false, and any other code is treated as
            // success.
            using (SqlConnection cn = GetSqlConnection())
            {
                // 序列化自定义属性值
                string propertyNames = string.Empty, propertyValuesString = string.Empty;
                byte[] propertyValuesBinary = null;
                // Custom property values are optional here. With none, the three serialized values
                // keep their initial values and are sent as they are.
                if (category.PropertyValues.Count > 0)
                    CustomHelper.PrepareDataForSaving(ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, category.PropertyValues);

                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_CreateCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 128).Value = category.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = category.Path;

                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = propertyNames;
                cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = propertyValuesString;
                cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = propertyValuesBinary;

                // The return parameter is named @ErrorCode in this method. GetReturnValue finds it
                // by its direction, not its name.
                SqlParameter p = new SqlParameter("@ErrorCode", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                // Output parameter that the procedure fills with the new category's Guid. It is
                // read only after the return code shows success.
                SqlParameter v = new SqlParameter("@CategoryID", SqlDbType.UniqueIdentifier);
                v.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(v);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                int ret = GetReturnValue(cmd);
                // Code 2 throws an exception naming the parent path, computed by
                // FileSystem.Path.GetParentPath from category.Path, that has no category.
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：非法创建栏目，因为不存在上级栏目路径 {0}。", FileSystem.Path.GetParentPath(category.Path)));

                // Code 1 returns false and leaves category.CategoryID unchanged. The using block
                // still closes the connection.
                if (ret == 1)
                {
                    return false;
                }
                // Parsed through ToString into a new Guid. If the output is DBNull, the Guid
                // constructor throws after the category may already exist.
                category.CategoryID = new Guid(cmd.Parameters["@CategoryID"].Value.ToString());
                cmd.Connection.Close();

                return true;
            }
        }

        /// <summary>
        /// 删除某一个栏目
        /// </summary>
        /// <param name="path">栏目路径</param>
        public override void DeleteCategory(string path)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Deletes a category by path rather than by ID.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_DeleteCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 更新一个栏目
        /// </summary>
        /// <param name="category">栏目</param>
        public override bool UpdateCategory(CategoryBase category)
        {
            // Same serialization and codes as CreateCategory, but the existing CategoryID is sent
            // as an input. Code 1 returns false and code 2 reuses the creation message about a
            // missing parent path.
            using (SqlConnection cn = GetSqlConnection())
            {
                // 序列化自定义属性值
                string propertyNames = string.Empty, propertyValuesString = string.Empty;
                byte[] propertyValuesBinary = null;
                if (category.PropertyValues.Count > 0)
                    CustomHelper.PrepareDataForSaving(ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, category.PropertyValues);

                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_UpdateCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 128).Value = category.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = category.Path;

                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = propertyNames;
                cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = propertyValuesString;
                cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = propertyValuesBinary;

                // Identifies which category to change. Name and path are sent as the new values.
                cmd.Parameters.Add("@CategoryID", SqlDbType.UniqueIdentifier).Value = category.CategoryID;

                SqlParameter p = new SqlParameter("@ErrorCode", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // GetReturnValue is called twice, and each call rescans the parameters. Both calls
                // see the same value, so the order only decides which code wins.
                if (GetReturnValue(cmd) == 2)
                    throw new Exception(String.Format("错误提示：非法创建栏目，因为不存在上级栏目路径 {0}。", FileSystem.Path.GetParentPath(category.Path)));

                if (GetReturnValue(cmd) == 1)
                {
                    return false;
                }
                cmd.Connection.Close();

                return true;
            }
        }

        /// <summary>
        /// 获取一个栏目
        /// </summary>
        /// <param name="path">栏目路径</param>
        /// <returns>返回栏目信息</returns>
        public override Category GetCategory(string path)
        {
            // SingleRow asks for at most one row. When no category exists at path, the reader has
            // no row and null is returned, so callers must check for null.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_GetCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;

                cmd.Connection.Open();

                Category category = null;
                // CloseConnection makes closing the reader also close cn. The later
                // cmd.Connection.Close() is a harmless repeat.
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (rdr.Read())
                        category = PopulateCategoryFromIDataReader(rdr);
                    rdr.Close();
                }
                cmd.Connection.Close();

                return category;
            }
        }

        /// <summary>
        /// 获取某一栏目的下级栏目
        /// </summary>
        /// <param name="path">栏目路径</param>
        /// <returns>返回栏目集合</returns>
        public override CategoryCollection GetCategories(string path)
        {
            // Nested try/finally blocks close the reader and then the connection, even when
            // mapping a row throws. The return inside the inner try still runs both finally blocks
            // before the collection reaches the caller.
            SqlConnection cn = null;
            CategoryCollection categories = new CategoryCollection();

            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_GetChildCategories", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;

                cmd.Connection.Open();

                SqlDataReader rdr = null;
                try
                {
                    // The plain ExecuteReader has no CloseConnection flag, so the outer finally
                    // block is what closes cn.
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Category category = PopulateCategoryFromIDataReader(rdr);
                        categories.Add(category);
                    }

                    return categories;
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }
        }

        #endregion

        #region Relationship

        /// <summary>
        /// 获取所有的继承关系
        /// </summary>
        /// <returns></returns>
        public override StringCollection GetRelationships()
        {
            // Returns every relationship as one string. An empty collection means none exist.
            SqlConnection cn = null;
            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Relationship_GetRelationships", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Connection.Open();

                SqlDataReader rdr = null;
                try
                {
                    StringCollection relationShips = new StringCollection();
                    rdr = cmd.ExecuteReader();

                    while (rdr.Read())
                    {
                        string primaryPath = Convert.ToString(rdr["primaryPath"]);
                        string foreignPath = Convert.ToString(rdr["foreignPath"]);

                        // Joins the two paths with a comma. For example, primaryPath "/a" and
                        // foreignPath "/b" give "/a,/b", so consumers split on the comma to
                        // recover the two sides.
                        relationShips.Add(primaryPath + "," + foreignPath);
                    }

                    return relationShips;
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }
        }

        public override void DeletePrimaryRelationships(string foreignPath)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Sends only the foreign path. AddRelationship and DeleteRelationship send both
                // ends.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Relationship_DeletePrimaryRelationships", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@foreignPath", SqlDbType.NVarChar, 256).Value = foreignPath;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 增加一个继承关系
        /// </summary>
        /// <param name="primaryPath">父路径</param>
        /// <param name="foreignPath">子路径</param>
        public override void AddRelationship(string primaryPath, string foreignPath)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Paths up to 256 characters. primaryPath is the parent side and foreignPath the
                // child side, as the summary's parameter notes state.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Relationship_Add", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@primaryPath", SqlDbType.NVarChar, 256).Value = primaryPath;
                cmd.Parameters.Add("@foreignPath", SqlDbType.NVarChar, 256).Value = foreignPath;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 删除一个继承关系
        /// </summary>
        /// <param name="primaryPath">父路径</param>
        /// <param name="foreignPath">子路径</param>
        public override void DeleteRelationship(string primaryPath, string foreignPath)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Sends both ends, so it targets one specific pair rather than every relationship
                // of either path.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Relationship_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@primaryPath", SqlDbType.NVarChar, 256).Value = primaryPath;
                cmd.Parameters.Add("@foreignPath", SqlDbType.NVarChar, 256).Value = foreignPath;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        #endregion

        #region Document

        /// <summary>
        /// 向文档库添加一个文档
        /// </summary>
        /// <param name="document">文档信息</param>
        public override void CreateDocument(DocumentBase document)
        {
            // Inserts a document and writes the new Guid back onto the caller's object. Missing
            // custom property values are allowed, as in CreateCategory.
            using (SqlConnection cn = GetSqlConnection())
            {
                // 序列化自定义属性值
                string propertyNames = string.Empty, propertyValuesString = string.Empty;
                byte[] propertyValuesBinary = null;
                if (document.PropertyValues.Count > 0)
                    CustomHelper.PrepareDataForSaving(ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, document.PropertyValues);

                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_CreateDocument", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = document.UserName;
                // The document name is cut to 32 characters. Subject and path can be up to 256.
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = document.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = document.Path;
                cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = document.Subject;
                // Content is sent as SqlDbType.Text with no size, so the whole body is passed,
                // while the other strings use NVarChar.
                cmd.Parameters.Add("@Content", SqlDbType.Text).Value = document.Content;

                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = propertyNames;
                cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = propertyValuesString;
                cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = propertyValuesBinary;

                SqlParameter p = new SqlParameter("@ErrorCode", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                SqlParameter v = new SqlParameter("@DocumentID", SqlDbType.UniqueIdentifier);
                v.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(v);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                // Code 1 means the category at document.Path is missing. -1, which GetReturnValue
                // also produces when no int came back, is reported as an unknown error. Any other
                // code goes on to read @DocumentID.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：非法创建文档，因为不存在上级栏目路径 {0}。", document.Path));
                if (ret == -1)
                {
                    throw new Exception(String.Format("错误提示：创建文档时发生未知错误；"));
                }
                // After a successful call, document.DocumentID identifies the new row. Callers can
                // rely on it only when no exception was thrown.
                document.DocumentID = new Guid(cmd.Parameters["@DocumentID"].Value.ToString());
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 删除一个文档
        /// </summary>
        /// <param name="documentID">文档编号</param>
        public override void DeleteDocument(Guid documentID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_DeleteDocument", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = documentID;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 更新一个文档
        /// </summary>
        /// <param name="document">文档信息</param>
        public override void UpdateDocument(DocumentBase document)
        {
            // Updates a document and its custom property values by DocumentID. Code 1 means the
            // category is missing, code 2 means the user name is unknown, and -1 means an unknown
            // error.
            using (SqlConnection cn = GetSqlConnection())
            {
                // 序列化自定义属性值
                string propertyNames = string.Empty, propertyValuesString = string.Empty;
                byte[] propertyValuesBinary = null;
                if (document.PropertyValues.Count > 0)
                    CustomHelper.PrepareDataForSaving(ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, document.PropertyValues);

                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_UpdateDocument", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // A null or empty UserName throws before the connection is opened. The command
                // object exists, but nothing is sent.
                if (string.IsNullOrEmpty(document.UserName))
                    throw new Exception("错误提示：更新文档时文档的userName不允许为空，请设置一个有效的用户名；");
                cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = document.UserName;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = document.Name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = document.Path;
                cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = document.Subject;
                cmd.Parameters.Add("@Content", SqlDbType.Text).Value = document.Content;

                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = propertyNames;
                cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = propertyValuesString;
                cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = propertyValuesBinary;

                cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = document.DocumentID;
                SqlParameter p = new SqlParameter("@ErrorCode", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                // The codes are checked in order 1, 2, -1. Any other value is success and falls
                // through to Close.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：更新文档未成功，因为不存在上级栏目路径 {0}。", document.Path));
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：文档的用户名 {0} 不存在。", document.UserName));
                if (ret == -1)
                {
                    throw new Exception(String.Format("错误提示：更新文档时发生未知错误；"));
                }
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 更新文档（重载适用于html导入，移动资源或批量修改，注意：导入时版本号将保持和源一致）
        /// </summary>
        /// <param name="documentID">文档编号</param>
        /// <param name="subject">文档显示主题</param>
        /// <param name="name">文档被引用路径名称，不含扩展名</param>
        /// <param name="path">文档所属栏目路径</param>
        /// <param name="userName">最后一次更新的操作人</param>
        /// <param name="content">文档内容</param>
        /// <param name="creationDate">文档创建时间</param>
        /// <param name="updateDate">文档更新时间</param>
        public override void UpdateDocument(Guid documentID, string subject, string name, string path, string userName, string content, DateTime creationDate, DateTime updateDate)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Unlike the other UpdateDocument method, this one serializes no custom property
                // values. It also writes creationDate and updateDate exactly as the caller passes
                // them.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_UpdateDocumentInfo", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // Same user name check as the other overload. It runs before the connection is
                // opened.
                if (string.IsNullOrEmpty(userName))
                    throw new Exception("错误提示：更新文档时文档的userName不允许为空，请设置一个有效的用户名；");
                cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = userName;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = name;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = subject;
                cmd.Parameters.Add("@Content", SqlDbType.Text).Value = content;

                cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = documentID;
                cmd.Parameters.Add("@creationDate", SqlDbType.DateTime).Value = creationDate;
                cmd.Parameters.Add("@updateDate", SqlDbType.DateTime).Value = updateDate;
                SqlParameter p = new SqlParameter("@ErrorCode", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                // Same return codes as the other overload, with messages built from the plain
                // parameters instead of a document object.
                int ret = GetReturnValue(cmd);
                if (ret == 1)
                    throw new Exception(String.Format("错误提示：更新文档未成功，因为不存在上级栏目路径 {0}。", path));
                if (ret == 2)
                    throw new Exception(String.Format("错误提示：文档的用户名 {0} 不存在。", userName));
                if (ret == -1)
                {
                    throw new Exception(String.Format("错误提示：更新文档时发生未知错误；"));
                }
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 获取一个文档
        /// </summary>
        /// <param name="path">文档所属栏目路径</param>
        /// <param name="name">文档被引用路径名称，不含扩展名</param>
        /// <returns>返回文档信息</returns>
        public override Document GetDocument(string path, string name)
        {
            // Finds a document by category path and name. SingleRow limits the read to one row,
            // and null is returned when nothing matches.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetDocument", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32).Value = name;

                cmd.Connection.Open();

                Document document = null;
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (rdr.Read())
                        document = PopulateDocumentFromIDataReader(rdr);
                    rdr.Close();
                }
                cmd.Connection.Close();

                return document;
            }
        }

        /// <summary>
        /// 获取某一栏目下所有文档
        /// </summary>
        /// <param name="path">栏目路径</param>
        /// <returns>返回文档集合</returns>
        public override DocumentCollection GetAllDocuments(string path)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetAllDocuments", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;

                cmd.Connection.Open();

                DocumentCollection allDocuments = new DocumentCollection();
                // Plain ExecuteReader with no CloseConnection flag. The explicit Close and the
                // using block close the connection.
                using (SqlDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        Document document = PopulateDocumentFromIDataReader(rdr);
                        allDocuments.Add(document);
                    }

                    rdr.Close();
                }
                cmd.Connection.Close();

                return allDocuments;
            }
        }

        /// <summary>
        /// 获取某一栏目下所有文档
        /// </summary>
        /// <param name="path">栏目路径</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">每页几项</param>
        /// <param name="sortDocumentsBy">排序方式</param>
        /// <param name="sortOrder">升降序</param>
        /// <param name="totalRecords">总记录数</param>
        /// <returns>返回文档集合</returns>
        public override DocumentCollection GetDocuments(string path,
            int pageIndex, int pageSize, SortDocumentsBy sortDocumentsBy, Cysania.FileSystem.SortOrder sortOrder, out int totalRecords)
        {
            // Fetches one page of documents for a path and reports the total match count through
            // totalRecords. The procedure sends the rows as a result set and the total as its
            // RETURN value.
            SqlConnection cn = null;
            DocumentCollection documents = new DocumentCollection();

            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetDocumentsByPath", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
                cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
                // The enums are sent as their underlying int values. Changing the numeric values
                // of SortDocumentsBy or SortOrder members changes what the procedure receives.
                cmd.Parameters.Add("@sortBy", SqlDbType.Int).Value = (int)sortDocumentsBy;
                cmd.Parameters.Add("@sortOrder", SqlDbType.Int).Value = (int)sortOrder;

                // In this method the RETURN value carries the total number of matching rows, not
                // an error code. It is read directly from p rather than through GetReturnValue.
                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();

                // The out parameter is assigned before reading. It has a value on every path that
                // returns normally and stays 0 if the RETURN value is not an int.
                totalRecords = 0;
                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Document document = PopulateDocumentFromIDataReader(rdr);
                        documents.Add(document);
                    }

                    // The reader must be closed before p.Value is read, because SqlClient fills
                    // return and output parameters only once the reader is closed. The second
                    // Close in the finally block is harmless.
                    rdr.Close();

                    // 获取总记录数
                    if (p.Value != null && p.Value is int)
                    {
                        totalRecords = (int)p.Value;
                    }
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }

            return documents;
        }

        /// <summary>
        /// 获取某一栏目和类型的所有文档
        /// </summary>
        /// <param name="path">文档所属栏目路径</param>
        /// <param name="typeID">类型</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">每页几项</param>
        /// <param name="sortDocumentsBy">排序方式</param>
        /// <param name="sortOrder">升降序</param>
        /// <param name="totalRecords">总记录数</param>
        /// <returns>返回文档集合</returns>
        public override DocumentCollection GetDocuments(string path, int typeID,
            int pageIndex, int pageSize, SortDocumentsBy sortDocumentsBy, Cysania.FileSystem.SortOrder sortOrder, out int totalRecords)
        {
            // Same paging and total-count handling as the path-only overload, with the results
            // limited to one type ID.
            SqlConnection cn = null;
            DocumentCollection documents = new DocumentCollection();

            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetDocumentsByType", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
                cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
                cmd.Parameters.Add("@sortBy", SqlDbType.Int).Value = (int)sortDocumentsBy;
                cmd.Parameters.Add("@sortOrder", SqlDbType.Int).Value = (int)sortOrder;
                // The single type filter is added last. SqlClient binds stored procedure
                // parameters by name, so the order in which they are added does not matter.
                cmd.Parameters.Add("@typeID", SqlDbType.Int).Value = typeID;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();

                totalRecords = 0;
                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Document document = PopulateDocumentFromIDataReader(rdr);
                        documents.Add(document);
                    }

                    rdr.Close();

                    // 获取总记录数
                    if (p.Value != null && p.Value is int)
                    {
                        totalRecords = (int)p.Value;
                    }
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }

            return documents;
        }

        /// <summary>
        /// 获取某一栏目和所有类型的所有文档
        /// </summary>
        /// <param name="path">文档所属栏目路径</param>
        /// <param name="typeID">类型</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">每页几项</param>
        /// <param name="sortDocumentsBy">排序方式</param>
        /// <param name="sortOrder">升降序</param>
        /// <param name="totalRecords">总记录数</param>
        /// <returns>返回文档集合</returns>
        public override DocumentCollection GetDocuments(string path, int[] typeID,
            int pageIndex, int pageSize, SortDocumentsBy sortDocumentsBy, Cysania.FileSystem.SortOrder sortOrder, out int totalRecords)
        {
            // Same paging and total-count pattern, with two to four type IDs.
            SqlConnection cn = null;
            DocumentCollection documents = new DocumentCollection();

            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetDocumentsByTypes", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
                cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
                cmd.Parameters.Add("@sortBy", SqlDbType.Int).Value = (int)sortDocumentsBy;
                cmd.Parameters.Add("@sortOrder", SqlDbType.Int).Value = (int)sortOrder;
                // typeID must hold at least two entries, because indexes 0 and 1 are read
                // unconditionally. A third and fourth are sent only when present, and entries
                // beyond the fourth are ignored. For {5, 8, 9} the procedure gets @typeID1=5,
                // @typeID2=8, @typeID3=9 and no @typeID4.
                cmd.Parameters.Add("@typeID1", SqlDbType.Int).Value = typeID[0];
                cmd.Parameters.Add("@typeID2", SqlDbType.Int).Value = typeID[1];
                if (typeID.Length >= 3)
                {
                    cmd.Parameters.Add("@typeID3", SqlDbType.Int).Value = typeID[2];
                }
                if (typeID.Length >= 4)
                {
                    cmd.Parameters.Add("@typeID4", SqlDbType.Int).Value = typeID[3];
                }
                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();

                totalRecords = 0;
                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Document document = PopulateDocumentFromIDataReader(rdr);
                        documents.Add(document);
                    }

                    rdr.Close();

                    // 获取总记录数
                    if (p.Value != null && p.Value is int)
                    {
                        totalRecords = (int)p.Value;
                    }
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }

            return documents;
        }

        /// <summary>
        /// 根据用户名寻找属于该用户的文档信息
        /// </summary>
        /// <param name="path">文档所属栏目路径</param>
        /// <param name="userName">用户名</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">每页几项</param>
        /// <param name="totalRecords">总记录数</param>
        /// <returns>返回文档集合</returns>
        public override DocumentCollection FindDocumentsByUserName(string path, string userName,
            int pageIndex, int pageSize, out int totalRecords)
        {
            // Pages through one user's documents under a path. The total arrives as the RETURN
            // value and is read after the reader closes, as in GetDocuments.
            SqlConnection cn = null;
            DocumentCollection documents = new DocumentCollection();

            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_FindDocumentsByUserName", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
                cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
                // No size is given, so the user name parameter is sized from the value's actual
                // length.
                cmd.Parameters.Add("@userName", SqlDbType.NVarChar).Value = userName;

                SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
                p.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();

                totalRecords = 0;
                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Document document = PopulateDocumentFromIDataReader(rdr);
                        documents.Add(document);
                    }

                    rdr.Close();

                    // 获取总记录数
                    if (p.Value != null && p.Value is int)
                    {
                        totalRecords = (int)p.Value;
                    }
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }

            return documents;
        }

        /// <summary>
        /// 获取需要重新建立索引的文档
        /// </summary>
        /// <param name="path">索引器目录</param>
        /// <param name="lastIndexCompleted">最后一次建立索引的时间</param>
        /// <param name="lastDocumentCreateDate">返回最后创建了的文档时间，这个时间将作为最后一次建立索引时间记录下来</param>
        /// <returns></returns>
        public override DocumentCollection GetIndexDocuments(string path, DateTime lastIndexCompleted, out DateTime lastDocumentCreateDate)
        {
            // Reads the documents under path that need indexing after lastIndexCompleted. It also
            // returns the date the procedure reports, so the caller can store it as the next
            // starting point.
            SqlConnection cn = null;
            DocumentCollection documents = new DocumentCollection();

            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetIndexDocuments", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
                cmd.Parameters.Add("@lastIndexCompleted", SqlDbType.DateTime).Value = lastIndexCompleted;

                // @lastIndexDocumentDate is an Output parameter, not the RETURN value. Like return
                // values, it can be read only after the reader is closed.
                SqlParameter p = new SqlParameter("@lastIndexDocumentDate", SqlDbType.DateTime);
                p.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(p);

                cmd.Connection.Open();

                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Document document = PopulateDocumentFromIDataReader(rdr);
                        documents.Add(document);
                    }
                    // Closing the reader first makes the output available. If the output is null
                    // or DBNull, which fails the is DateTime test, the current local time is used
                    // instead.
                    rdr.Close();

                    // 获取存储过程中的OutPut
                    if (p.Value != null && p.Value is DateTime)
                    {
                        lastDocumentCreateDate = (DateTime)p.Value;
                    }
                    else
                        lastDocumentCreateDate = DateTime.Now;
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }

            return documents;
        }

        /// <summary>
        /// 向索引表添加一个文档，该表用于保存已经被索引了的文档
        /// </summary>
        /// <param name="documentID">文档编号</param>
        /// <param name="indexCategoryPath">索引器目录</param>
        public override void Indexer_AddDocument(Guid documentID, string indexCategoryPath)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Records that a document was indexed under indexCategoryPath, pairing it with the
                // path that Indexer_GetDeletedDocuments later queries.
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Indexer_AddDocument", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = documentID;
                cmd.Parameters.Add("@indexCategoryPath", SqlDbType.NVarChar, 256).Value = indexCategoryPath;

                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 查出曾经被索引了，却已经被删除了的文档
        /// </summary>
        /// <param name="indexCategoryPath">索引目录</param>
        /// <returns>返回文档ID数组</returns>
        public override Guid[] Indexer_GetDeletedDocuments(string indexCategoryPath)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Indexer_GetDeletedDocuments", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@indexCategoryPath", SqlDbType.NVarChar, 256).Value = indexCategoryPath;

                cmd.Connection.Open();
                System.Collections.Generic.List<Guid> documentIDs = new System.Collections.Generic.List<Guid>();
                // Plain ExecuteReader, so the explicit cn.Close() and the using block are what
                // close the connection.
                using (SqlDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                        documentIDs.Add(new Guid(Convert.ToString(rdr["DocumentID"])));
                    rdr.Close();
                }
                cn.Close();

                // Copies the list into an array of exactly the right size. An empty result gives a
                // zero-length array, not null.
                Guid[] g = new Guid[documentIDs.Count];
                documentIDs.CopyTo(g);
                return g;
            }
        }
        #endregion

        #region Views

        public override void SaveHits(Hashtable hits)
        {
            // Saves all pending hit counters over one open connection, running one procedure call
            // per entry.
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Documents_SaveHits", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                // The parameters are declared once without values and refilled for each entry, so
                // a single command object serves the whole table.
                cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256);
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 32);
                cmd.Parameters.Add("@counter", SqlDbType.Int);

                cmd.Connection.Open();

                View view;
                foreach (string key in hits.Keys)
                {
                    // Entries whose value is not a View are skipped, and the key is used only to
                    // fetch the value. Each View runs its own ExecuteNonQuery, so a failure
                    // part-way leaves the earlier counters already saved.
                    view = hits[key] as View;
                    if (view != null)
                    {
                        cmd.Parameters["@Path"].Value = view.Path;
                        cmd.Parameters["@Name"].Value = view.DocumentName;
                        cmd.Parameters["@counter"].Value = view.ViewCount;
                        cmd.ExecuteNonQuery();
                    }
                }

                cn.Close();
            }
        }

        public override int GetViewCount(Guid documentID, DateTime start, DateTime end)
        {
            // Returns the view count for a document between start and end, read from the first
            // column of the first row.
            SqlConnection cn = null;
            // Stays 0 when the procedure returns no row or a NULL count.
            int _viewCount = 0;
            try
            {
                cn = GetSqlConnection();
                SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Document_GetViewCount", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@documentID", SqlDbType.UniqueIdentifier).Value = documentID;
                cmd.Parameters.Add("@start", SqlDbType.DateTime).Value = start;
                cmd.Parameters.Add("@end", SqlDbType.DateTime).Value = end;

                cmd.Connection.Open();

                SqlDataReader rdr = null;
                try
                {
                    rdr = cmd.ExecuteReader();
                    if (rdr.Read())
                    {
                        // IsDBNull guards GetInt32, which would throw on a NULL value. A non-NULL
                        // column must be a SQL int for GetInt32 to succeed.
                        if (!rdr.IsDBNull(0)) _viewCount = rdr.GetInt32(0);
                    }
                    rdr.Close();
                    return _viewCount;
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                        rdr = null;
                    }
                }
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                    cn = null;
                }
            }
        }

        #endregion
    }
}
