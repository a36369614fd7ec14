/*
 * Stores and reads content categories in SQL Server by calling stored procedures whose names are
 * prefixed with a configured database owner. The constructor reads the default provider's
 * connection string and owner from configuration, and every method then opens its own connection
 * through GetSqlConnection and releases it before returning. Create and update flatten a
 * category's custom property values into a names string, a values string and a binary blob, then
 * read the procedure's integer return code through GetReturnValue: 2 throws, 1 yields false, and
 * anything else counts as success. The read methods turn each result row into a Category through
 * PopulateCategoryFromIDataReader.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Cysania.Custom;
using Cysania.Framework.Providers;
using Cysania.FileSystem;

namespace Cysania.Data{
	/// <summary>
	/// SqlCategoryDataProvider 是内容栏目管理模块基于 SQL Server 的数据提供者类。它实现了栏目管理的一些常用操作。
	/// </summary>
	public class SqlCategoryDataProvider : CategoryDataProvider
	{
		/// <summary>
		/// Key used to look up this provider's section in the provider configuration.
		/// </summary>
		private const string providerType = "categoryData";

		/// <summary>
		/// Field initializers run before the constructor body, so the configuration is already
		/// loaded when the constructor picks the default provider.
		/// </summary>
		private ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(providerType);
		
		private string _connectionString;
		private string _databaseOwner;

		/// <summary>
		/// Initialization of the SqlCategoryDataProvider by reading the web.config file and get
		/// the ConnectionString and DatabaseOwner
		/// </summary>
		public SqlCategoryDataProvider()
		{
			// get the default provider
			Provider provider = (Provider)_providerConfiguration.Providers[_providerConfiguration.DefaultProvider];
			// 得到连接字符串
			_connectionString = ConfigurationManager.ConnectionStrings[provider.Attributes["connectionStringName"]].ConnectionString;
			// get the owner of the database
			_databaseOwner = provider.Attributes["databaseOwner"];
			// A missing or empty databaseOwner attribute falls back to "dbo.", so procedure names
			// always carry an owner prefix.
			if(string.IsNullOrEmpty(_databaseOwner)){
				_databaseOwner = "dbo.";
			}
			else{
				// The owner is prefixed directly to procedure names, so it must end with a dot;
				// "sales" becomes "sales." and the call goes to
				// "sales.cysania_Category_CreateCategory".
				if(!_databaseOwner.EndsWith(".")) _databaseOwner += ".";
			}
		}
		
		/// <summary>
		/// Get Sql to the database
		/// </summary>
		/// <returns></returns>
		protected SqlConnection GetSqlConnection()
		{
			// Each call returns a new, unopened connection; the caller owns it and must close or
			// dispose it.
			return new SqlConnection(this.ConnectionString);
		}

		/// <summary>
		/// GetName des stockierten Verbindungsstrings
		/// </summary>
		public string ConnectionString
		{
			get {return _connectionString;}
		}

		/// <summary>
		/// Name des DatenbankOwner
		/// </summary>
		public string DatabaseOwner
		{
			get {return _databaseOwner;}
		}
		#region Returnwert auswerten
		/// <summary>
		/// Die interne Methode ermittelt den Returnparameter 
		/// einer Stored Procedure
		/// </summary>
		private int GetReturnValue(SqlCommand cmd)
		{
			foreach (SqlParameter p in cmd.Parameters)
			{
				// Only the parameter marked as the return value counts, and only once it holds a
				// boxed int after execution.
				if(p.Direction == ParameterDirection.ReturnValue && p.Value != null && p.Value is int)
				{
					return (int)p.Value;
				}
			}
			
			// -1 means no return value was found; callers test only for 1 and 2, so -1 goes down
			// their success path.
			return -1;
			
		}
		#endregion

		/// <summary>
		/// 创建新栏目。新建一个属于某上级栏目的新栏目需要该栏目本身的名称明（Name）和路径（Path），
		/// 如果栏目具有相应的自定义属性，那么还需要初始化自定义属性值。
		/// 自定义属性值存储在数据表中，本方法需要把CategoryBase类实例的自定义属性值数据编码。
		/// </summary>
		public override bool CreateCategory(CategoryBase category)
		{
			using(SqlConnection conn = GetSqlConnection())
			{
				string PropertyValuesString = string.Empty;
				string PropertyNames = string.Empty;
				byte[] PropertyValuesBinary = null;
				
				// With no custom properties the procedure receives empty name and value strings
				// and a null binary value.
				if(category.PropertyValues.Count > 0)
				{
					CustomHelper.PrepareDataForSaving(ref PropertyNames,
													  ref PropertyValuesString,
													  ref PropertyValuesBinary,
													  true,
													  category.PropertyValues);
				}
			
				// With the default owner this calls "dbo.cysania_Category_CreateCategory".
				SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_CreateCategory", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 128).Value = category.Name;
				cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = category.Path;
				cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = PropertyNames;
				cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = PropertyValuesString;
				cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = PropertyValuesBinary;
				
				// The procedure's RETURN status lands here and can only be read after the command
				// has run.
				SqlParameter parameterReturnValue = new SqlParameter("@ErrorCode", SqlDbType.Int);
				parameterReturnValue.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(parameterReturnValue);
				
				// The new row's key comes back through this output parameter.
				SqlParameter parameterCategoryID = new SqlParameter("@CategoryID", SqlDbType.UniqueIdentifier);
				parameterCategoryID.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(parameterCategoryID);
				
				cmd.Connection.Open();
				cmd.ExecuteNonQuery();
				// Return code 2 means the parent path is missing, e.g. creating "/a/b" when "/a"
				// does not exist; 1 makes the method return false with the category unchanged.
				int ErrorCode = GetReturnValue(cmd);
				if (ErrorCode == 2){
					throw new Exception(string.Format("错误提示：非法创建栏目，因为不存在上级栏目路径 {0}。", 
									Cysania.FileSystem.Path.GetParentPath(category.Path)));
				}
				
				if (ErrorCode == 1){
					return false;
				}
				else{
					// The output value is converted to text and parsed back into a Guid, which
					// fills in the caller's category object.
					category.CategoryID = new Guid(cmd.Parameters["@CategoryID"].Value.ToString());
				}
				
				// Reached only on success; on the throw and false paths the using block still
				// closes the connection.
				cmd.Connection.Close();
				return true;
			}
		}

		/// <summary>
		/// 删除指定路径的栏目。
		/// </summary>
		public override void DeleteCategory(string path)
		{
			using(SqlConnection conn = GetSqlConnection())
			{
				// Only the path identifies the category to delete; no return code is read, so an
				// unknown path is not reported.
				SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_DeleteCategory", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
				cmd.Connection.Open();
				cmd.ExecuteNonQuery();
				cmd.Connection.Close();
			}
		}

		/// <summary>
		/// 更新数据库中栏目的名称、路径和自定义属性值。
		/// </summary>
		public override bool UpdateCategory(CategoryBase category)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				string PropertyValuesString = string.Empty;
				string PropertyNames = string.Empty;
				byte[] PropertyValuesBinary = null;
				
				if(category.PropertyValues.Count > 0)
				{
					CustomHelper.PrepareDataForSaving(ref PropertyNames,
													  ref PropertyValuesString,
													  ref PropertyValuesBinary,
													  true,
													  category.PropertyValues);
				}
				
				SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_UpdateCategory", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				
				cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 128).Value = category.Name;
				cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = category.Path;
				cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = PropertyNames;
				cmd.Parameters.Add("@PropertyValuesString", SqlDbType.NText).Value = PropertyValuesString;
				cmd.Parameters.Add("@PropertyValuesBinary", SqlDbType.Image).Value = PropertyValuesBinary;
				// The row is located by CategoryID, so both Name and Path can be replaced in one
				// call.
				cmd.Parameters.Add("@CategoryID", SqlDbType.UniqueIdentifier).Value = category.CategoryID;
				
				SqlParameter parameterReturnValue = new SqlParameter("@ErrorCode", SqlDbType.Int);
				parameterReturnValue.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(parameterReturnValue);

				cmd.Connection.Open();
				cmd.ExecuteNonQuery();

				// Uses the same return codes as creation: 2 throws with the parent of the new
				// path, and 1 returns false.
				if (GetReturnValue(cmd) == 2){
					throw new Exception(string.Format("错误提示：非法创建栏目，因为不存在上级栏目路径 {0}。", 
						Cysania.FileSystem.Path.GetParentPath(category.Path)));
				}

				if (GetReturnValue(cmd) == 1){
					return false;
				}

				cmd.Connection.Close();
				return true;
			}
		}

		/// <summary>
		/// 获取数据库中指定路径的栏目。
		/// </summary>
		public override Category GetCategory(string path)
		{
			using(SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_GetCategory", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
				cmd.Connection.Open();

				// Stays null when no category matches the path.
				Category category = null;
				// CloseConnection makes closing the reader also close the connection, so the later
				// Close call finds it already closed, which SqlConnection allows.
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow 
                                                               | CommandBehavior.CloseConnection))
				{
					if (reader.Read()){
						category = PopulateCategoryFromIDataReader(reader);
					}
					reader.Close();
				}

				cmd.Connection.Close();
				return category;
			}
		}
		/// <summary>
		/// 获取数据库中指定路径的弟子栏目集合。弟子栏目是指上级栏目Path路径字符串属性值为
		/// 指定路径的栏目，栏目Path是一个有序的字符串。
		/// </summary>
		/// <remarks>
		/// 查找弟子栏目是一项效率很低的操作，因为程序需要根据树状结构依次逐级遍历每个节点，
		/// 直接使用Path查询子节点(xxx/%)是不可行的，因为类似于“/aaa/bbb_xxx”的栏目路径将
		/// 会被认为是“/aaa/bbb”的弟子栏栏目。
		/// </remarks>
		public override CategoryCollection GetCategories(string path)
		{
			// The nested try/finally blocks act like using blocks: the reader closes first, then
			// the connection, even if reading throws.
			SqlConnection conn = null;
			CategoryCollection categories = new CategoryCollection();
			try{
				conn = GetSqlConnection();
				// The child lookup runs inside this procedure rather than as a path prefix match,
				// for the reason given in the remarks.
				SqlCommand cmd = new SqlCommand(DatabaseOwner + "cysania_Category_GetChildCategories", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@Path", SqlDbType.NVarChar, 256).Value = path;
				cmd.Connection.Open();
				
				SqlDataReader reader = null;
				try{
					reader = cmd.ExecuteReader();
					while(reader.Read()){
						Category category = PopulateCategoryFromIDataReader(reader);
						categories.Add(category);
					}
					// The finally blocks still run after this return; a path with no children
					// yields an empty collection rather than null.
					return categories;
				}
				finally{
					if (reader != null){
						reader.Close();
						reader = null;
					}
				}
			}
			finally{
				if (conn != null){
					conn.Close();
					conn = null;
				}
			}
		}

	}

	//SqlCategoryDataProvider
}
