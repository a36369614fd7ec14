/*
 * Stores and reads documents in SQL Server by calling stored procedures whose names carry a
 * configured schema prefix. The constructor takes the connection string and owner from the default
 * provider of the "documentData" configuration. Each data method then gets its own connection from
 * GetSqlConnection, binds parameters, runs one procedure and closes the connection. Write methods
 * check the procedure's integer return value through GetReturnValue and turn known codes into
 * exceptions. Read methods map each result row to a Document with PopulateDocumentFromIDataReader,
 * and the Indexer_ methods pass a document ID or deletion time with an index category path to
 * their own procedures.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web.Security;
using System.Configuration;

using Cysania.FileSystem;
using Cysania.Custom;
using Cysania.Framework.Providers;

namespace Cysania.Data
{
	/// <summary>
	/// SQL Server implementation of the document data provider.
	/// </summary>
	public class SqlDocumentDataProvider : DocumentDataProvider
	{
		// Private instance variables
		private const string providerType = "documentData";
		/// <summary>
		/// Resolved in the field initializer, so it is already set when the constructor body runs;
		/// each new instance reads the provider configuration again.
		/// </summary>
		private ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(providerType);
		private string _connectionString;
		private string _databaseOwner;


		#region Constructor
		public SqlDocumentDataProvider()
		{
			// The provider is looked up by the configuration's DefaultProvider name, and its
			// connectionStringName attribute names an entry in the connectionStrings section
			// rather than holding the string itself. If that entry is absent, ConnectionStrings
			// returns null and reading ConnectionString throws during construction.
			Provider provider = (Provider)_providerConfiguration.Providers[_providerConfiguration.DefaultProvider];
			_connectionString = ConfigurationManager.ConnectionStrings[provider.Attributes["connectionStringName"]].ConnectionString;
			_databaseOwner = provider.Attributes["databaseOwner"];

			// Normalises the owner into a schema prefix that is prepended directly to procedure
			// names. An empty setting becomes "dbo." and "sales" becomes "sales.", so a name
			// always reads like "sales.cysania_Document_GetDocument".
			if ( string.IsNullOrEmpty( _databaseOwner ) )
				_databaseOwner = "dbo.";
			else if ( ! _databaseOwner.EndsWith( "." ) )
				_databaseOwner += ".";
		}
		#endregion


		/// <summary>
		/// Returns a new, unopened connection on every call; the caller owns it and is responsible
		/// for opening, closing and disposing it.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
			return new SqlConnection(this.ConnectionString);
		}


		#region Methods
		#region ConnectionString
		/// <summary>
		/// Returns the connection String to the database
		/// </summary>
		public string ConnectionString
		{
			get { return _connectionString; }
		}
		#endregion


		#region DatabaseOwner
		public string DatabaseOwner
		{
			get { return _databaseOwner; }
		}
		#endregion


		#region GetReturnValue
		/// <summary>
		/// Returns the value of the first return-value parameter that holds an int. Returns -1 when
		/// there is no such parameter or its value is not an int, for example DBNull. A procedure
		/// that itself returns -1 therefore looks the same as a missing result, and callers report
		/// both as an unknown error.
		/// </summary>
		private int GetReturnValue(SqlCommand cmd)
		{
			foreach (SqlParameter p in cmd.Parameters)
			{
				if (p.Direction == ParameterDirection.ReturnValue &&
					p.Value != null && p.Value is int)
				{
					return (int)p.Value;
				}
			}
			return -1;
		}
		#endregion


		#region CreateDocument
		public override void CreateDocument( DocumentBase document )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				// Convert customPropertyValues to name/value, and string/object strings
				string propertyNames = string.Empty, propertyValuesString = string.Empty;
				byte[] propertyValuesBinary = null;
				// With no custom properties, the names and string values stay empty and the binary
				// value stays null, so the procedure receives no serialized properties.
				if ( document.PropertyValues.Count > 0 )
				{
					CustomHelper.PrepareDataForSaving( ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, document.PropertyValues );
				}

				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_CreateDocument", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// A missing UserName is written back onto the passed document, taken from the
				// current context's authenticated user or set to the anonymous name, so after the
				// call the caller sees the name that was stored.
				if ( string.IsNullOrEmpty( document.UserName ) )
				{
					if ( Context.GetCurrent.GetContext.User.Identity.IsAuthenticated )
						document.UserName = Context.GetCurrent.GetContext.User.Identity.Name;
					else
						document.UserName = "cysania_Anonymous";  // If is not passed update the document with Anonymous.
				}

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@ApplicationName", SqlDbType.NVarChar, 256 ).Value = Membership.ApplicationName;
				cmd.Parameters.Add( "@UserName", SqlDbType.NVarChar, 256 ).Value = document.UserName;
				cmd.Parameters.Add( "@Name", SqlDbType.NVarChar, 32 ).Value = document.Name;
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = document.Path;
				cmd.Parameters.Add( "@Subject", SqlDbType.NVarChar, 256 ).Value = document.Subject;
				cmd.Parameters.Add( "@Content", SqlDbType.Text ).Value = document.Content;
				cmd.Parameters.Add( "@PropertyNames", SqlDbType.NText ).Value = propertyNames;
				cmd.Parameters.Add( "@PropertyValuesString", SqlDbType.NText ).Value = propertyValuesString;
				cmd.Parameters.Add( "@PropertyValuesBinary", SqlDbType.Image ).Value = propertyValuesBinary;

				// Read by GetReturnValue after execution. 1 means the parent path does not exist
				// and -1 means an unknown error; any other value, such as 0, is treated as
				// success.
				SqlParameter retParam = new SqlParameter("@ErrorCode", SqlDbType.Int);
				retParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(retParam);

				// Output参数 @documentID uniqueidentifier
				SqlParameter parameterDocumentID = new SqlParameter("@DocumentID", SqlDbType.UniqueIdentifier);
				parameterDocumentID.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(parameterDocumentID);

				cmd.Connection.Open();
				cmd.ExecuteNonQuery();

				// The return code is checked before the @DocumentID output is read, so when an
				// exception is thrown document.DocumentID keeps its old value. On success the
				// output GUID is converted through its string form into the document.
				int errorCode = GetReturnValue(cmd);
				
				if (errorCode == 1)
				{
					throw new Exception(string.Format("错误提示：非法创建文档，因为不存在上级栏目路径 {0}。", document.Path));
				}
				if (errorCode == -1)
				{
					throw new Exception( string.Format( "错误提示：创建文档时发生未知错误；" ) );
				}

				// cysania_Document_CreateDocument 如果执行成功，output参数 @documentID 则为新创建文档的documentID
				document.DocumentID = new Guid(cmd.Parameters["@DocumentID"].Value.ToString());

				cmd.Connection.Close();
			}
		}
		#endregion


		#region DeleteDocument
		/// <summary>
		/// No return value is bound, so this method raises no error of its own for an ID that
		/// matches no document.
		/// </summary>
		public override void DeleteDocument( Guid documentID )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_DeleteDocument", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@DocumentID", SqlDbType.UniqueIdentifier ).Value = documentID;
				cmd.Connection.Open();
				cmd.ExecuteNonQuery();
				cmd.Connection.Close();
			}
		}
		#endregion


		#region UpdateDocument
		/// <summary>
		/// Unlike CreateDocument, a blank UserName is rejected here instead of being filled in, and
		/// the document's existing DocumentID selects the row to change. Custom properties are
		/// serialized the same way as in CreateDocument.
		/// </summary>
		public override void UpdateDocument( DocumentBase document )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				// Convert customPropertyValues to name/value, and string/object strings
				string propertyNames = string.Empty, propertyValuesString = string.Empty;
				byte[] propertyValuesBinary = null;
				if ( document.PropertyValues.Count > 0 )
				{
					CustomHelper.PrepareDataForSaving( ref propertyNames, ref propertyValuesString, ref propertyValuesBinary, true, document.PropertyValues );
				}

				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_UpdateDocument", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// The check runs before the connection is opened, so an empty user name is
				// rejected without a database round trip.
				if ( string.IsNullOrEmpty( document.UserName ) )
					throw new Exception( "错误提示：更新文档时文档的userName不允许为空，请设置一个有效的用户名；" );

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@ApplicationName", SqlDbType.NVarChar, 256 ).Value = Membership.ApplicationName;
				cmd.Parameters.Add( "@UserName", SqlDbType.NVarChar, 256 ).Value = document.UserName;
				cmd.Parameters.Add( "@Name", SqlDbType.NVarChar, 32 ).Value = document.Name;
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = document.Path;
				cmd.Parameters.Add( "@Subject", SqlDbType.NVarChar, 256 ).Value = document.Subject;
				cmd.Parameters.Add( "@Content", SqlDbType.Text ).Value = document.Content;
				cmd.Parameters.Add( "@PropertyNames", SqlDbType.NText ).Value = propertyNames;
				cmd.Parameters.Add( "@PropertyValuesString", SqlDbType.NText ).Value = propertyValuesString;
				cmd.Parameters.Add( "@PropertyValuesBinary", SqlDbType.Image ).Value = propertyValuesBinary;
				cmd.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier).Value = document.DocumentID;

				SqlParameter retParam = new SqlParameter("@ErrorCode", SqlDbType.Int);
				retParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(retParam);

				cmd.Connection.Open();
				cmd.ExecuteNonQuery();

				// Codes: 1 means the parent path is missing, 2 means the user name does not exist,
				// and -1 means an unknown or absent return value. Any other value, such as 0,
				// counts as success.
				int errorCode = GetReturnValue(cmd);

				if (errorCode == 1)
				{
					throw new Exception(string.Format("错误提示：更新文档未成功，因为不存在上级栏目路径 {0}。", document.Path));
				}
				if (errorCode == 2)
				{
					throw new Exception(string.Format("错误提示：文档的用户名 {0} 不存在。", document.UserName));
				}
				if (errorCode == -1)
				{
					throw new Exception( string.Format( "错误提示：更新文档时发生未知错误；" ) );
				}

				cmd.Connection.Close();
			}
		}


		/// <summary>
		/// Overload that writes only the plain fields plus explicit creation and update dates
		/// through a separate procedure; custom property values are not sent.
		/// </summary>
		public override void UpdateDocument( Guid documentID, string subject, string name, string path, string userName, string content, DateTime creationDate, DateTime updateDate )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_UpdateDocumentInfo", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				if ( string.IsNullOrEmpty( userName ) )
					throw new Exception( "错误提示：更新文档时文档的userName不允许为空，请设置一个有效的用户名；" );

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@ApplicationName", SqlDbType.NVarChar, 256 ).Value = Membership.ApplicationName;
				cmd.Parameters.Add( "@UserName", SqlDbType.NVarChar, 256 ).Value = userName;
				cmd.Parameters.Add( "@Name", SqlDbType.NVarChar, 32 ).Value = name;
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = path;
				cmd.Parameters.Add( "@Subject", SqlDbType.NVarChar, 256 ).Value = subject;
				cmd.Parameters.Add( "@Content", SqlDbType.Text ).Value = content;
				cmd.Parameters.Add( "@DocumentID", SqlDbType.UniqueIdentifier ).Value = documentID;
				cmd.Parameters.Add( "@creationDate", SqlDbType.DateTime ).Value = creationDate;
				cmd.Parameters.Add( "@updateDate", SqlDbType.DateTime ).Value = updateDate;

				SqlParameter retParam = new SqlParameter("@ErrorCode", SqlDbType.Int);
				retParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(retParam);

				cmd.Connection.Open();
				cmd.ExecuteNonQuery();

				// Uses the same return codes as the other UpdateDocument overload: 1 for a missing
				// path, 2 for an unknown user and -1 for an unknown error.
				int errorCode = GetReturnValue(cmd);

				if (errorCode == 1)
				{
					throw new Exception(string.Format("错误提示：更新文档未成功，因为不存在上级栏目路径 {0}。", path));
				}
				if (errorCode == 2)
				{
					throw new Exception(string.Format("错误提示：文档的用户名 {0} 不存在。", userName ));
				}
				if (errorCode == -1)
				{
					throw new Exception( string.Format( "错误提示：更新文档时发生未知错误；" ) );
				}

				cmd.Connection.Close();
			}
		}
		#endregion


		#region GetDocument
		/// <summary>
		/// Gets a Document
		/// </summary>
		/// <param name="path"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public override Document GetDocument( string path, string name )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_GetDocument", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = path;
				cmd.Parameters.Add( "@Name", SqlDbType.NVarChar, 32 ).Value = name;

				cmd.Connection.Open();
				Document document = null;
				// SingleRow reads at most the first matching row. CloseConnection closes the
				// connection as soon as the reader is closed, so the later Close call finds the
				// connection already closed.
				using ( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.SingleRow | CommandBehavior.CloseConnection ) )
				{
					// When no row matches, document stays null and null is returned.
					if ( reader.Read() )
						document = PopulateDocumentFromIDataReader( reader );
					reader.Close();
				}
				cmd.Connection.Close();

				return document;
			}
		}
		#endregion


		#region GetAllDocuments
		/// <summary>
		/// Gets all document(s)
		/// </summary>
		/// <param name="path">'/', path should not be null or blank.</param>
		/// <returns>DocumentCollection</returns>
		public override DocumentCollection GetAllDocuments( string path )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_GetAllDocuments", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = path;

				cmd.Connection.Open();
				DocumentCollection documents = new DocumentCollection();
				// Each row becomes one Document. An empty result gives an empty collection, never
				// null.
				using ( SqlDataReader reader = cmd.ExecuteReader() )
				{
					while ( reader.Read() )
					{
						Document document = PopulateDocumentFromIDataReader( reader );
						documents.Add( document );
					}
					reader.Close();
				}
				cmd.Connection.Close();

				return documents;
			}
		}
		#endregion


		#region GetDocuments
		/// <summary>
		/// Gets documents which under the passed path and pagination.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="totalRecords"></param>
		/// <returns></returns>
		public override DocumentCollection GetDocuments( string path, int pageIndex, int pageSize, out int totalRecords )
		{
			// Declared outside the try so that the finally block can close the connection
			// whichever step throws; the exception still propagates to the caller.
			SqlConnection conn = null;
			DocumentCollection documents = new DocumentCollection();

			try
			{
				conn = GetSqlConnection();

				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_GetDocumentsByPath", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = path;
				cmd.Parameters.Add( "@pageIndex", SqlDbType.Int ).Value = pageIndex;
				cmd.Parameters.Add( "@pageSize", SqlDbType.Int ).Value = pageSize;
				// The procedure's integer return value is what this method reports through
				// totalRecords, as a count separate from the rows of the current page.
				SqlParameter parameter = new SqlParameter("@ReturnValue", SqlDbType.Int);
				parameter.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( parameter );

				cmd.Connection.Open();
				// Set before reading, so totalRecords stays 0 when the return value is absent or
				// not an int.
				totalRecords = 0;
				SqlDataReader reader = null;
				try
				{
					reader = cmd.ExecuteReader();

					//存入分页信息
					while ( reader.Read() )
					{
						Document document = PopulateDocumentFromIDataReader( reader );
						documents.Add( document );
					}
					// The reader must be closed before the return value is read, because ADO.NET
					// fills return and output parameters only after all results have been
					// consumed. Reading the parameter earlier would give no value and leave
					// totalRecords at 0.
					reader.Close();

					if ( null != parameter.Value &&
					 parameter.Value is int )
					{
						totalRecords = (int)parameter.Value;
					}
				}
				finally
				{
					if ( null != reader )
					{
						reader.Close();
						reader = null;
					}
				}
			}
			finally
			{
				if ( null != conn )
				{
					conn.Close();
					conn = null;
				}
			}

			return documents;
		}
		#endregion


		#region GetDocuments
		/// <summary>
		/// Gets documents which under the passed path and C belongs to the type specified.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="typeID"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="totalRecords"></param>
		/// <returns></returns>
		public override DocumentCollection GetDocuments(string path, int typeID, int pageIndex, int pageSize, out int totalRecords)
		{
			// Same flow as the path-only paging overload, with typeID also passed to a different
			// procedure.
			SqlConnection conn = null;
			DocumentCollection documents = new DocumentCollection();

			try
			{
				conn = GetSqlConnection();

				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_GetDocumentsByType", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = path;
				cmd.Parameters.Add( "@pageIndex", SqlDbType.Int ).Value = pageIndex;
				cmd.Parameters.Add( "@pageSize", SqlDbType.Int ).Value = pageSize;
				// Passed to the procedure as-is; this method does not validate it.
				cmd.Parameters.Add( "@typeID", SqlDbType.Int ).Value = typeID;
				SqlParameter parameter = new SqlParameter("@ReturnValue", SqlDbType.Int);
				parameter.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add( parameter );

				cmd.Connection.Open();
				totalRecords = 0;
				SqlDataReader reader = null;
				try
				{
					reader = cmd.ExecuteReader();

					//存入分页信息
					while ( reader.Read() )
					{
						Document document = PopulateDocumentFromIDataReader( reader );
						documents.Add( document );
					}
					// Closed first for the same reason as in the other overload: the return value
					// is filled in only after the reader is closed.
					reader.Close();

					if ( null != parameter.Value &&
					 parameter.Value is int )
					{
						totalRecords = (int)parameter.Value;
					}
				}
				finally
				{
					if ( null != reader )
					{
						reader.Close();
						reader = null;
					}
				}
			}
			finally
			{
				if ( null != conn )
				{
					conn.Close();
					conn = null;
				}
			}

			return documents;
		}
		#endregion


		#region GetIndexDocuments
		public override DocumentCollection GetIndexDocuments( string path, DateTime lastIndexCompleted, out DateTime lastDocumentCreateDate )
		{
			SqlConnection conn = null;
			DocumentCollection documents = new DocumentCollection();

			try
			{
				conn = GetSqlConnection();

				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Document_GetIndexDocuments", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// Add the parameters for the SqlCommand
				cmd.Parameters.Add( "@Path", SqlDbType.NVarChar, 256 ).Value = path;
				cmd.Parameters.Add( "@lastIndexCompleted", SqlDbType.DateTime ).Value = lastIndexCompleted;
				SqlParameter parameter = new SqlParameter("@lastIndexDocumentDate", SqlDbType.DateTime );
				parameter.Direction = ParameterDirection.Output;
				cmd.Parameters.Add( parameter );

				// No variable receives the date until after the rows are read, because the output
				// parameter is filled only when the reader is closed.
				cmd.Connection.Open();
				SqlDataReader reader = null;
				try
				{
					reader = cmd.ExecuteReader();

					while ( reader.Read() )
					{
						Document document = PopulateDocumentFromIDataReader( reader );
						documents.Add( document );
					}
					reader.Close();

					// A SQL NULL arrives as DBNull, which fails the DateTime test. In that case
					// the fallback is the local current time from DateTime.Now.
					if ( null != parameter.Value &&
					 parameter.Value is DateTime )
					{
						lastDocumentCreateDate = (DateTime)parameter.Value;
					}
					else
						lastDocumentCreateDate = DateTime.Now;
				}
				finally
				{
					if ( null != reader )
					{
						reader.Close();
						reader = null;
					}
				}
			}
			finally
			{
				if ( null != conn )
				{
					conn.Close();
					conn = null;
				}
			}

			return documents;
		}
		#endregion

		#region Indexer
		/// <summary>
		/// Sends one document ID with its index category path; no result or return code is read.
		/// </summary>
		public override void Indexer_AddDocument( Guid documentID, string indexCategoryPath )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Indexer_AddDocument", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@DocumentID", SqlDbType.UniqueIdentifier ).Value = documentID;
				cmd.Parameters.Add( "@indexCategoryPath", SqlDbType.NVarChar, 256 ).Value = indexCategoryPath;

				cmd.Connection.Open();
				cmd.ExecuteNonQuery();
				cmd.Connection.Close();
			}
		}


		/// <summary>
		/// Sends a cut-off time with an index category path; like the other indexer writes, nothing
		/// is returned or checked.
		/// </summary>
		public override void Indexer_RemoveDocuments( DateTime deletedDateTime, string indexCategoryPath )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Indexer_RemoveDocuments", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@DeletedDateTime", SqlDbType.DateTime ).Value = deletedDateTime;
				cmd.Parameters.Add( "@indexCategoryPath", SqlDbType.NVarChar, 256 ).Value = indexCategoryPath;

				cmd.Connection.Open();
				cmd.ExecuteNonQuery();
				cmd.Connection.Close();
			}
		}


		/// <summary>
		/// Returns the DocumentID column of each row for the given time and category path as an
		/// array.
		/// </summary>
		public override Guid[] Indexer_GetDeletedDocuments( DateTime deletedDateTime, string indexCategoryPath )
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( this.DatabaseOwner + "cysania_Indexer_GetDeletedDocuments", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@DeletedDateTime", SqlDbType.DateTime ).Value = deletedDateTime;
				cmd.Parameters.Add( "@indexCategoryPath", SqlDbType.NVarChar, 256 ).Value = indexCategoryPath;

				cmd.Connection.Open();
				List<Guid> list = new List<Guid>();
				using ( SqlDataReader dataReader = cmd.ExecuteReader() )
				{
					while ( dataReader.Read() )
					{
						// Each DocumentID value is converted through its string form before it
						// becomes a Guid.
						list.Add( new Guid( Convert.ToString( dataReader[ "DocumentID" ] ) ) );
					}
					dataReader.Close();
				}
				cmd.Connection.Close();

				// Copied from the list into an array sized to the row count, so an empty result
				// gives a zero-length array rather than null.
				Guid[] guids = new Guid[ list.Count ];
				list.CopyTo( guids );
				return guids;
			}
		}
		#endregion
		#endregion
	}
}
