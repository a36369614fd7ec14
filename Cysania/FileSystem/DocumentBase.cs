/*
 * DocumentBase holds one document's fields and carries out its create, update and delete through
 * DataProvider. Each write first checks permissions on the document's Category, then clears
 * DocumentController caches for the affected paths. The Name and Path setters keep the first value
 * assigned while the field was empty as OldName and OldPath. Update compares these against the
 * current values to tell an in-place edit from a move, and relation and indexing helpers use them
 * as well. Further helpers read and fill in rates, page related documents, and attach types, all
 * keyed by DocumentID or Path.
 */
namespace Cysania.FileSystem
{
	using System;
	using System.Collections.Specialized;
	using System.Xml;
	using System.IO;
	using Cysania;
	using Cysania.Data;
	using Cysania.Rates;
	using Cysania.Framework.Jobs;
	using Cysania.IndexEngine;
	using Cysania.Resources;
	using Cysania.Security.Permissions;
	using Cysania.Custom;
    	
	/// <summary>
	/// It representes all documents.
	/// </summary>
	[Serializable]
	public class DocumentBase : CustomBase
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public DocumentBase()
		{
		}
		#endregion

		#region Document fields
		/// <summary>
		/// Stays Guid.Empty until assigned; every data-provider and controller call that takes an
		/// ID uses this value.
		/// </summary>
		private Guid _DocumentID = Guid.Empty;

		/// <summary>
		/// The document identifier
		/// </summary>
		public virtual Guid DocumentID
		{
			get
			{
				return _DocumentID;
			}
			set
			{
				_DocumentID = value;
			}
		}

		private string _Subject;

		/// <summary>
		/// The subject of document
		/// </summary>
		public virtual string Subject
		{
			get
			{
				return _Subject;
			}
			set
			{
				_Subject = value;
			}
		}

		private string _Content;

		/// <summary>
		/// The Content of document
		/// </summary>
		public virtual string Content
		{
			get
			{
				return _Content;
			}
			set
			{
				_Content = value;
			}
		}

		private string _UserName;

		/// <summary>
		/// The user name of document
		/// </summary>
		public virtual string UserName
		{
			get
			{
				return _UserName;
			}
			set
			{
				_UserName = value;
			}
		}

		private string _OldName;

		/// <summary>
		/// Gets the old name of document.
		/// </summary>
		/// <value>The name of the old.</value>
		protected internal string OldName
		{
			get
			{
				return _OldName;
			}
		}

		private string _Name;

		/// <summary>
		/// The name of document
		/// </summary>
		public virtual string Name
		{
			get
			{
				// Reading Name before it has been set generates a 32-character hex name from a new
				// GUID with the hyphens removed, and keeps it so later reads return the same name.
				if(string.IsNullOrEmpty(_Name))
				{
					_Name = System.Guid.NewGuid().ToString().Replace("-","");
				}
				return _Name;
			}

			set
			{
                // Only an assignment made while _Name is still empty is recorded as OldName, so
                // later renames leave OldName at the first assigned value for Update and the
                // relation helpers.
                if (string.IsNullOrEmpty(_Name)) _OldName = value;
				
				_Name = value;

			}
		}

		/// <summary>
		/// Both dates default to the local time when the object is constructed, not the time it is
		/// saved.
		/// </summary>
		private DateTime _CreationDate = DateTime.Now;

		/// <summary>
		/// The creation date of document
		/// </summary>
		public virtual DateTime CreationDate
		{
			get
			{
				return _CreationDate;
			}
			set
			{
				_CreationDate = value;
			}
		}

		private DateTime _UpdateDate = DateTime.Now;

		/// <summary>
		/// The update date of document
		/// </summary>
		public virtual DateTime UpdateDate
		{
			get
			{
				return _UpdateDate;
			}
			set
			{
				_UpdateDate = value;
			}
		}

		private string _Path;

		/// <summary>
		/// The path of document
		/// </summary>
		public virtual string Path
		{
			get
			{			
				// An unset path is never returned; callers reading Path before assignment get a
				// PathNullityException.
				if(string.IsNullOrEmpty(_Path)) throw new PathNullityException(Resources.Exceptions.ResourceManager.GetString("Path_is_null",System.Threading.Thread.CurrentThread.CurrentCulture));

				return _Path;
			}
			set
			{
				// The length limit is checked on the repaired form of the value, so a path that
				// only exceeds 256 characters after repair is also rejected.
				if(Cysania.FileSystem.Path.CheckRepairPath(value).Length > 256) throw new PathNullityException(Resources.Exceptions.ResourceManager.GetString("Path_length_no_more_than_256_characters",System.Threading.Thread.CurrentThread.CurrentCulture));

				if( string.IsNullOrEmpty(value)) throw new PathNullityException(Resources.Exceptions.ResourceManager.GetString("Path_is_null",System.Threading.Thread.CurrentThread.CurrentCulture));

				// As with Name, only the first path assigned while empty becomes OldPath; the
				// stored values are always the repaired form, which keeps later case-insensitive
				// comparisons against OldPath consistent.
				if(string.IsNullOrEmpty(_Path)) _OldPath = Cysania.FileSystem.Path.CheckRepairPath(value);

				_Path = Cysania.FileSystem.Path.CheckRepairPath(value);
			}
		}

		private string _OldPath;

		/// <summary>
		/// Gets old path of document.
		/// </summary>
		/// <value>The old path.</value>
		protected internal string OldPath
		{
			get
			{
				return _OldPath;
			}
		}

		private Category _Category = null;

		/// <summary>
		/// Gets the category of document
		/// </summary>
		public virtual Category Category
		{
			get
			{
				// Looked up once from _Path and then cached; setting Path afterwards does not
				// refresh it. It reads _Path rather than Path, so an empty path goes to the
				// controller instead of raising PathNullityException.
				if (_Category == null)
				{
					Category category = CategoryController.GetCategory(_Path);
					if (category == null)
					{
						throw new CategoryNotFoundException(string.Format(
							Cysania.Resources.Exceptions.ResourceManager.GetString("Category_is_null",System.Threading.Thread.CurrentThread.CurrentCulture), _Path));
					}
					_Category = category ;
				}
				return _Category;
			}
		}

		/// <summary>
		/// The custom properties of document
		/// </summary>
		public override CustomPropertyCollection Properties
		{
			get
			{
				// Read on every access through the controller's cache, so a cached document sees added properties.
				DocumentCustomPropertyController dcpc = new DocumentCustomPropertyController();

				// Uses Path, so this throws PathNullityException when no path has been set.
				return dcpc.GetCustomProperties(Path);
			}
		}


		private int _TotalViews = 0;

		/// <summary>
		/// Gets or sets the total views.
		/// </summary>
		/// <value>The total views.</value>
		public int TotalViews
		{
			get
			{
				return _TotalViews;
			}
			set
			{
				_TotalViews = value;
			}
		}


		private int _TotalRatings = 0;

		/// <summary>
		/// Gets or sets the total ratings.
		/// </summary>
		/// <value>The total ratings.</value>
		public int TotalRatings
		{
			get
			{
				return _TotalRatings;
			}
			set
			{
				_TotalRatings = value;
			}
		}
		#endregion
		#region Document methods

		/// <summary>
		/// Create a document
		/// </summary>
		public virtual void Create()
		{
			// Creation is authorised against the category found from the document's own path.
			if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.CreateDocument))
			{
				throw new DocumentAccessDeniedException
					(string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Create_document_access_denied",System.Threading.Thread.CurrentThread.CurrentCulture),Path));
			}

			// The owner recorded here is what Update and Delete later compare with the current
			// user's name.
			if(Context.GetCurrent.GetContext.User.Identity.IsAuthenticated)
				UserName = Context.GetCurrent.GetContext.User.Identity.Name;
			else
				UserName = "cysania_Anonymous";

			DataProvider.Instance().CreateDocument(this);
			// The list caches for this path are cleared only after the insert, so the new document
			// appears in later listings.
			DocumentController.RemoveDocumentsCacheByPathPattern(this.Path);
		}

		/// <summary>
		/// Update a document
		/// </summary>
		public virtual void Update()
		{	
			// Editing needs EditDocument on the current category, plus ManageDocuments when the
			// document belongs to someone else.
			if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.EditDocument))
			{
				throw new DocumentAccessDeniedException(
					string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Edit_document_access_denied",System.Threading.Thread.CurrentThread.CurrentCulture),Path));
			}

			if(this.UserName != Cysania.Context.GetCurrent.UserName)
			{
				if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.ManageDocuments))
				{
					throw new DocumentAccessDeniedException(
						string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Edit_document_access_denied_2",System.Threading.Thread.CurrentThread.CurrentCulture),Path + Name));
				}
			}

			// Paths are compared case-insensitively; equal paths mean an in-place edit, anything
			// else is treated as a move.
			if(this.OldPath.ToLower() == this.Path.ToLower())
			{
				DataProvider.Instance().UpdateDocument(this);

				// The single-item cache is keyed by path and the first recorded name, so a rename
				// clears the entry stored under the earlier name.
				DocumentController.RemoveDocumentCache(this.Path,this.OldName);
				DocumentController.RemoveDocumentsCacheByPathPattern(this.Path);
			}
			else
			{
				// For a move, the destination category must also grant CreateDocument before
				// anything is written.
				Category cxCategory = CategoryController.GetCategory(this.Path);

				if(!cxCategory.IsAuthorization(Cysania.Security.Permissions.PermissionController.CreateDocument))
				{
					throw new DocumentAccessDeniedException(
						string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Edit_document_access_denied_3",System.Threading.Thread.CurrentThread.CurrentCulture),Path));
				}

				DataProvider.Instance().UpdateDocument(this);
                // After a move, the item cache and list caches of the old location are cleared as
                // well as the lists of the new one.
                DocumentController.RemoveDocumentCache(this.OldPath, this.OldName);
				DocumentController.RemoveDocumentsCacheByPathPattern(this.OldPath);
				DocumentController.RemoveDocumentsCacheByPathPattern(this.Path);
			}
		}

		/// <summary>
		/// Update a document
		/// </summary>
		/// <param name="subject">Subject of document</param>
		/// <param name="name">Name of document</param>
		/// <param name="path">Path of document</param>
		/// <param name="userName">The creator of document</param>
		/// <param name="content">Content of document</param>
		/// <param name="creationDate">Creation date of document</param>
		/// <param name="updateDate">Update date of document</param>
		public virtual void Update(string subject ,string name, string path ,string userName,
			string content ,DateTime creationDate ,DateTime updateDate)
		{
			// Same permission rules as Update(), but the new values come from the arguments and
			// this object's fields are not changed.
			if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.EditDocument))
			{
				throw new DocumentAccessDeniedException(
					string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Edit_document_access_denied",System.Threading.Thread.CurrentThread.CurrentCulture),Path));
			}

			if(this.UserName != Cysania.Context.GetCurrent.UserName)
			{
				if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.ManageDocuments))
				{
					throw new DocumentAccessDeniedException(
						string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Edit_document_access_denied_2",System.Threading.Thread.CurrentThread.CurrentCulture),Path + Name));
				}
			}

			// The argument is repaired before comparing with OldPath, while DataProvider receives
			// the path exactly as passed.
			if(this.OldPath.ToLower() == Cysania.FileSystem.Path.CheckRepairPath(path).ToLower())
			{
				DataProvider.Instance().UpdateDocument(this.DocumentID ,subject, name,path,userName,content,creationDate,updateDate);

				DocumentController.RemoveDocumentCache(this.Path,this.OldName);
				DocumentController.RemoveDocumentsCacheByPathPattern(this.Path);
			}
			else
			{
				Category cxCategory = CategoryController.GetCategory(path);

				if(!cxCategory.IsAuthorization(Cysania.Security.Permissions.PermissionController.CreateDocument))
				{
					throw new DocumentAccessDeniedException(
						string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Edit_document_access_denied_3",System.Threading.Thread.CurrentThread.CurrentCulture),path));
				}

				DataProvider.Instance().UpdateDocument(this.DocumentID ,subject, name,path,userName,content,creationDate,updateDate);

				DocumentController.RemoveDocumentCache(this.OldPath,this.OldName);
				DocumentController.RemoveDocumentsCacheByPathPattern(this.OldPath);
				// The new location's list cache is cleared using the unrepaired path argument.
				DocumentController.RemoveDocumentsCacheByPathPattern(path);
			}
		}

		/// <summary>
		/// 更新对等类别下的文章(对等文章)。
		/// </summary>
		protected void UpdateRelationDocuments()
		{
			// Runs only when the path or name differs, case-insensitively, from the first recorded
			// values.
			if(this.Path.ToLower() != OldPath.ToLower() || this.Name.ToLower() != OldName.ToLower())
			{
				StringCollection cxRelationPaths = this.Category.GetRelationPaths(RelationOrderBy.PrimaryToForeign, false);
				if(cxRelationPaths.Count > 0)
				{
					
					foreach(string relationPath in cxRelationPaths)
					{
						// A related copy is looked up as a category at the relation path joined
						// with the old path and name; if none exists there, nothing is done for
						// that relation path.
						Category cxRelationCategory = CategoryController.GetCategory(relationPath + OldPath + OldName);
						if(cxRelationCategory != null)
						{
							// The parent directory under the relation path is created before the
							// copy is pointed at the new path plus name and saved.
							CategoryController.CreateDirectory(relationPath + this.Path);
							cxRelationCategory.Path = relationPath + this.Path + this.Name;
							cxRelationCategory.Update();
						}
					}
				}
			}
			
		}
		
		/// <summary>
		/// 删除对等类别下的文章(对等文章)
		/// </summary>
		protected void DeleteRelationDocuments()
		{
			StringCollection cxRelationPaths = this.Category.GetRelationPaths(RelationOrderBy.PrimaryToForeign, false);
			if(cxRelationPaths.Count > 0)
			{
				foreach(string relationPath in cxRelationPaths)
				{
					// Deletion targets the copies found under the current path and name, not the
					// old ones.
					Category cxRelationCategory = CategoryController.GetCategory(relationPath + this.Path + this.Name);
					if(cxRelationCategory != null)
						cxRelationCategory.Delete();
				}
			}
		}

		/// <summary>
		/// 向索引器的临时表中添加当前文章记录
		/// </summary>
		protected void AddDocumentToTempIndexTable()
		{
			XmlNodeList cxJobs = JobsConfiguration.GetJobsConfiguration().JobsList;

			foreach(XmlNode item in cxJobs)
			{
				// Comment nodes in the jobs configuration are skipped; every other node is
				// expected to carry path, type and enabled attributes.
				if(item.NodeType != XmlNodeType.Comment)
				{
					XmlAttribute cxPath = item.Attributes["path"];
					XmlAttribute cxType = item.Attributes["type"];
					XmlAttribute cxEnabled = item.Attributes["enabled"];

					// bool.Parse throws FormatException if the enabled value is not true or false
					// text.
					if(!bool.Parse(cxEnabled.Value))
						continue;						//如果此任务设置为不工作，则跳过此任务

					Type t = Type.GetType(cxType.Value);

					// Only jobs whose configured type implements IIndex are considered.
					if(t.GetInterface(typeof(IIndex).FullName) != null)
					{
						string fileName = IndexManager.GetIndexFilePath(cxPath.Value) + "\\segments" ;

						// The segments file exists only once an index has been built for that job
						// path; jobs without one are skipped.
						if(File.Exists(fileName))
						{
							string indexPath = cxPath.Value;
							// The document is queued for every enabled index whose path is a
							// case-insensitive prefix of OldPath. Example: an index at "/news"
							// matches an old path of "/News/2024".
							if(this.OldPath.ToLower().StartsWith(indexPath.ToLower()))
								DataProvider.Instance().Indexer_AddDocument(this.DocumentID,indexPath);
						}
					}
				}
			}
		}

		/// <summary>
		/// Delete a document
		/// </summary>
		public virtual void Delete()
		{
			// Deleting needs DeleteDocument, and either ManageDocuments or being the recorded
			// owner.
			if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.DeleteDocument))
			{
				throw new DocumentAccessDeniedException(
					string.Format(Resources.Exceptions.ResourceManager.GetString("Delete_document_access_denied",System.Threading.Thread.CurrentThread.CurrentCulture),Path));
			}

			if(!this.Category.IsAuthorization(Cysania.Security.Permissions.PermissionController.ManageDocuments))
			{
				if(this.UserName != Cysania.Context.GetCurrent.UserName)
				{
					throw new DocumentAccessDeniedException(
						string.Format(Cysania.Resources.Exceptions.ResourceManager.GetString("Delete_document_access_denied_2",System.Threading.Thread.CurrentThread.CurrentCulture),Path + Name));
				}
			}

			DataProvider.Instance().DeleteDocument(this.DocumentID);
			// The item cache is cleared under the current path and name, after which the listings
			// for that path are cleared.
			DocumentController.RemoveDocumentCache(this.Path,this.Name);
			DocumentController.RemoveDocumentsCacheByPathPattern(this.Path);
		}

		/// <summary>
		/// 将一个文章拷贝给另外一个文章.
		/// </summary>
		/// <param name="document">需要被拷贝成一样的文章对象</param>
		public virtual void CopyTo(DocumentBase document)
		{
			// Values go through the target's setters, so an empty target records them as its
			// OldName and OldPath, and the path is validated and repaired. TotalViews,
			// TotalRatings and any cached Category are not copied.
			document.Content = this.Content;
			document.CreationDate = this.CreationDate;
			document.DocumentID = this.DocumentID;
			document.Name = this.Name;
			document.Path = this.Path;
			document.SetPropertyValues(this.PropertyValues);
			document.Subject = this.Subject;
			document.UpdateDate = this.UpdateDate;
			document.UserName = this.UserName;
		}

		#endregion

		#region Rates

		/// <summary>
		/// 获取文章的评测分数, 此项操作不需要任何要求
		/// </summary>
		/// <returns>如果文章没有评分则返回空的集合</returns>
		public DocumentRateCollection GetRates()
		{
			// The returned collection always covers every rate item configured for the path:
			// stored ratings plus placeholders with Quality 0 for the rest. Nothing here saves the
			// placeholders.
			DocumentRateCollection cxRates = RateController.GetDocumentRates(this.DocumentID);
			if(cxRates.Count == 0)
			{
				//我们需要将这篇文章的评分项目临时分配给这篇文章,让用户亲们评测.

				foreach(Rate cxRate in RateController.GetRateItems(this.Path))
				{
					DocumentRate cxNewRate = new DocumentRate();
					cxNewRate.RateItemID = cxRate.RateItemID;
					cxNewRate.RateName = cxRate.ItemName;
					cxNewRate.Quality = 0;
					cxRates.Add(cxNewRate);
				}
			}
			else
			{
				// Example: items A, B and C are configured and only A has a stored rating, so 1 <
				// 3 and B and C are added with Quality 0.
				if(cxRates.Count < RateController.GetRateItems(this.Path).Count)
				{
					//它没有将所有的信息都进行了保存,此时,我们需要将那些没有保存的项目给自动补齐,进而返回给客户端.

					RateCollection cxItems = new RateCollection();
					foreach(Rate cxItem in RateController.GetRateItems(this.Path))
					{
						// An item counts as missing when no stored rating has its RateItemID.
						bool missing = true;
						foreach(DocumentRate cxRate in cxRates)
						{
							if(cxRate.RateItemID == cxItem.RateItemID)
							{
								missing = false;
								break;
							}
						}

						if(missing)
							cxItems.Add(cxItem);			//这个项目不存在于已评测的列表中,所以,我们在这里要添加它
					}

					foreach(Rate cxRate in cxItems)
					{
						DocumentRate cxNewRate = new DocumentRate();
						cxNewRate.RateItemID = cxRate.RateItemID;
						cxNewRate.RateName = cxRate.ItemName;
						cxNewRate.Quality = 0;
						cxRates.Add(cxNewRate);
					}
				}
			}

			return cxRates;
		}

		#endregion

		#region 相关文章

		/// <summary>
		/// 获取文章的相关文章
		/// </summary>
		/// <param name="relationPath">相关文章的父类别地址</param>
		/// <param name="pageIndex">当前页码</param>
		/// <param name="pageSize">每页大小</param>
		/// <param name="orderBy">排序的列</param>
		/// <param name="sortOrder">排序规则</param>
		/// <returns></returns>
		public virtual DocumentSet GetRelationDocuments(string relationPath,int pageIndex ,int pageSize ,SortDocumentsBy orderBy ,SortOrder sortOrder)
		{
			// Related documents live in a category named by joining the relation path with this
			// document's path and name, then repairing the result.
			string cxRelationPath = Cysania.FileSystem.Path.CheckRepairPath(relationPath + this.Path + Name);

			// A missing relation category gives an empty set rather than an exception.
			if(!CategoryController.Exists(cxRelationPath)) return new DocumentSet(0);

			return DocumentController.GetDocuments(cxRelationPath,pageIndex,pageSize,orderBy,sortOrder);
		}

		/// <summary>
		/// 获取文章的相关文章
		/// </summary>
		/// <param name="relationPath">相关文章的父类别地址</param>
		/// <param name="typeName">类型名称</param>
		/// <param name="pageIndex">当前页码</param>
		/// <param name="pageSize">每页大小</param>
		/// <param name="orderBy">排序的列</param>
		/// <param name="sortOrder">排序规则</param>
		/// <returns></returns>
		public virtual DocumentSet GetRelationDocuments(string relationPath, string typeName,int pageIndex ,int pageSize ,SortDocumentsBy orderBy ,SortOrder sortOrder)
		{
			// Builds the same related-category path as the other overload, but the result is
			// filtered by typeName.
			string cxRelationPath = Cysania.FileSystem.Path.CheckRepairPath(relationPath + this.Path + Name);

			if(!CategoryController.Exists(cxRelationPath)) return new DocumentSet(0);

			return DocumentController.GetDocuments(cxRelationPath ,typeName ,pageIndex ,pageSize ,orderBy ,sortOrder);
		}

		#endregion

		#region 类型

		/// <summary>
		/// 获取文章的类型
		/// </summary>
		/// <returns>文章类型的名称集合</returns>
		public TypeCollection GetTypes()
		{
			return TypeController.GetTypesForDocument(DocumentID);
		}

		/// <summary>
		/// 清除文章的所有类型, 此项操作需要 编辑的权限
		/// </summary>
		public virtual void ClearTypes()
		{
			TypeController.ClearDocumentTypes(DocumentID);
		}

		/// <summary>
		/// 添加文章的类型, 此项操作需要 编辑的权限
		/// </summary>
		/// <param name="typeName">类型的名称</param>
		public virtual void AddType(string typeName)
		{
			// The type name is resolved within this document's path, and its ID is then attached
			// through the integer overload.
			TypeInfo cxTypeInfo = TypeController.GetType(this.Path,typeName);
			AddType(cxTypeInfo.TypeID);
		}

		/// <summary>
		/// 添加文章的类型, 此项操作需要 编辑的权限
		/// </summary>
		/// <param name="typeID">类型标识</param>
		public virtual void AddType(int typeID)
		{
			// The link between document and type is keyed only by DocumentID, so the document
			// needs its real ID before this is called.
			TypeController.AddDocumentToType(DocumentID,typeID);
		}

		#endregion

	}
}
