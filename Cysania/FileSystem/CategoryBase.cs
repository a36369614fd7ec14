/*
 * Models a content category with a path, name, dates and a lazily loaded parent, and offers
 * create, update, delete and move operations that check the current user's permissions, write
 * through DataProvider and then clear the affected CategoryController, DataCache and
 * DocumentController caches. Path and OldPath together drive change detection: OldPath keeps the
 * first path ever assigned, so Update compares it with the current Path to tell an in-place edit
 * from a rename or move. Relationships map primary category paths to related path prefixes; the
 * relation helpers resolve them against OldPath and are used by the derived class to rename or
 * delete related copies. Document and child queries forward to the controllers using Path.
 */
using System;
using System.IO;
using System.Web;
using System.Collections.Specialized;

using Cysania;
using Cysania.Caching;
using Cysania.Custom;
using Cysania.IndexEngine;
using Cysania.Framework.Jobs;
using Cysania.Security;
using Cysania.Security.Permissions;
using System.Xml;

namespace Cysania.FileSystem
{
	[Serializable]
	public class CategoryBase : CustomBase
	{
        private string _Path;
        private string _OldPath;
        private string _Name;
        /// <summary>
        /// Empty until assigned; nothing in this class generates an ID.
        /// </summary>
        private Guid _CategoryID = Guid.Empty;
        /// <summary>
        /// Both dates default to construction time until a loader or caller sets them.
        /// </summary>
        private DateTime _CreationDate = DateTime.Now;
        private DateTime _UpdateDate = DateTime.Now;
        /// <summary>
        /// Cache for ParentCategory, filled on first access.
        /// </summary>
        private Category _ParentCategory = null;

        public CategoryBase()
        {
            // The constructor reads HttpContext.Current.Request, so it needs a current web
            // request, and it throws unless that request comes from the local machine.
            if (!HttpContext.Current.Request.IsLocal)
            {
                throw new Exception("您当前运行的为试用版Cysania，仅能在本地计算机运行；获取正式版请与vendor.example联系；");

            }
        }

        /// <summary>
        /// GUID．
        /// </summary>
        public virtual Guid CategoryID
        {
            get { return _CategoryID;}
            set { _CategoryID=value;}
        }

		/// <summary>
		/// 栏目的路径．
		/// </summary>
        public virtual string Path
        {
            get 
            {
                // An unset path throws rather than returning null, so every member that reads
                // Path, including permission checks and cache keys, fails the same way until a
                // path is assigned.
                if (string.IsNullOrEmpty(_Path)) throw new PathNullityException(Resources.Exceptions.ResourceManager.GetString("Path_is_null", System.Threading.Thread.CurrentThread.CurrentCulture));

                return _Path;
            }
            set 
            {
                // The 256-character limit is checked on the repaired form of the value, before the
                // empty check.
                if (Cysania.FileSystem.Path.CheckRepairPath(value).Length > 256) throw new PathNullityException(Resources.Exceptions.ResourceManager.GetString("Path_length_no_more_than_256_characters", System.Threading.Thread.CurrentThread.CurrentCulture));
                if (string.IsNullOrEmpty(value)) throw new PathNullityException(Resources.Exceptions.ResourceManager.GetString("Path_is_null", System.Threading.Thread.CurrentThread.CurrentCulture));
                // OldPath is captured only on the first assignment; later assignments, such as in
                // MoveTo or when related categories are renamed, change only _Path, and Update and
                // the relation helpers compare the two.
                if (string.IsNullOrEmpty(_Path)) _OldPath = Cysania.FileSystem.Path.CheckRepairPath(value);
                _Path=Cysania.FileSystem.Path.CheckRepairPath(value);
            }
        }

        /// <summary>
        /// 历史路径．
        /// </summary>
        protected internal string OldPath
        {
            get { return _OldPath; }
        }

        /// <summary>
		/// 栏目名称．
		/// </summary>
        public virtual string Name
        {
            get{return _Name;}
            set{_Name=value;}
        }

        /// <summary>
		/// 栏目修建日期．
		/// </summary>
        public virtual DateTime CreationDate
        {
            get{return _CreationDate;}
            set{_CreationDate=value;}
        }
        /// <summary>
		/// 栏目更新日期．
		/// </summary>
        public virtual DateTime UpdateDate
        {
            get{return _UpdateDate;}
            set{_UpdateDate=value;}
        }

        /// <summary>
        /// 是否有子栏目存在．
        /// </summary>
        public virtual bool HasChild
        {
            get
            {
                // Asks the controller on every access, so the answer follows adds and deletes
                // without any field being kept here.
                CategoryCollection categories = CategoryController.GetChildCategories(Path);
                if (categories.Count > 0) return true;
                return false;
            }
        }


        /// <summary>
        /// 获取父栏目．
        /// </summary>
        public virtual Category ParentCategory
        {
            get
            {
                // Loaded once from the parent of the current Path and kept, so changing Path later
                // does not refresh it.
                if (_ParentCategory == null) _ParentCategory = CategoryController.GetCategory(Cysania.FileSystem.Path.GetParentPath(Path));
                return _ParentCategory;
            }
        }

        /// <summary>
        /// 获取栏目的属性集合．
        /// </summary>
        public override CustomPropertyCollection Properties
        {
            get
            {
                // Read on every access through the controller's cache, which its writes clear, so
                // a cached section sees added properties. This reads the _Path field rather than
                // the property, so an unset path does not raise PathNullityException here.
                CategoryCustomPropertyController controller = new CategoryCustomPropertyController();
                return controller.GetCustomProperties(_Path);
            }
        }

        /// <summary>
        /// 获取当前栏目的权限．
        /// </summary>
        protected PermissionCollection Permissions
        {
            get
            {
                // Read through PermissionController's cache, which its writes clear, so a cached
                // section sees permission changes.
                return PermissionController.GetPermissions(Path);
            }
        }

        /// <summary>
        /// 当前用户被授权认证（条件 当User.Administrators组标志为true时，System.Web.Security.RolePrincipal.GetRoles()返回空集合）．
        /// </summary>
        /// <param name="permissionName"></param>
        /// <returns></returns>
        public bool IsAuthorization(string permissionName)
        {
            //如果权限是你是具有管理权限的用户，返回当前方法为true
            HttpContext context = Context.GetCurrent.GetContext;
            // Administrators pass every check without any permission being consulted.
            if (context.User.IsInRole(RoleController.Administrators)) return true;

            //如果当前用户为匿名访问
            if (!context.User.Identity.IsAuthenticated)
            {
                // An anonymous user is judged only by the first Everyone entry, whose AccessCheck
                // decides true or false outright; with no Everyone entry the code falls through to
                // the role check below.
                foreach (PermissionInfo permission in Permissions)
                {
                    if (permission.RoleName == RoleController.Everyone)
                    {
                        if (permission.AccessCheck(permissionName) == AccessControlEntry.Allow) return true;
                        return false;
                    }
                }
            }

            // The cast needs context.User to be a RolePrincipal, as the ASP.NET role manager
            // supplies; any other principal type throws InvalidCastException here.
            System.Web.Security.RolePrincipal roleUser = (System.Web.Security.RolePrincipal)context.User;
            string[] roles = roleUser.GetRoles();

            for (int i = 0; i < roles.Length; i++)
            {
                string role = roles[i];
                // Permissions is read again for each role and names are compared
                // case-insensitively through ToLower; any result other than Allow just moves on,
                // so one role's denial does not block another role's grant.
                foreach (PermissionInfo permission in Permissions)
                {
                    if (permission.RoleName.ToLower() == role.ToLower())
                    {
                        if (permission.AccessCheck(permissionName) == AccessControlEntry.Allow)
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached when no role grants the permission, including when GetRoles returns an empty
            // array.
            return false;
        }

        /// <summary>
        /// 创建栏目．
        /// </summary>
        public virtual bool Create()
        {
            //如果当前用户被授权访问创建栏目
            if (!IsAuthorization(PermissionController.CreateCategory))
            {
                // The message is formatted with the parent path, where the new category is being
                // created.
                throw new CategoryAccessDeniedException(string.Format(Resources.Exceptions.ResourceManager.GetString("Create_child_category_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture), Cysania.FileSystem.Path.GetParentPath(Path)));
            }

            // Caches change only after a successful insert: the parent's child list is dropped so
            // it reloads with the new entry, and this object is cached under its own path.
            if (Cysania.Data.DataProvider.Instance().CreateCategory(this))
            {
                CategoryController.RemoveCategoriesCache(Cysania.FileSystem.Path.GetParentPath(Path));
                CategoryController.InsertCategoryToCache(Path, this);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 更新栏目附加属性．
        /// </summary>
        
        public virtual bool Update()
        {
            //如果当前用户被授权访问编辑栏目
            if (!IsAuthorization(PermissionController.EditCategory))
            {
                throw new CategoryAccessDeniedException(string.Format(Resources.Exceptions.ResourceManager.GetString("Edit_category_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture), Path));
            }

            if (Cysania.Data.DataProvider.Instance().UpdateCategory(this))
            {
                // The comparison ignores case, so a change only in letter case counts as no move
                // and clears just this category and its parent's list.
                if (OldPath.ToLower() == Path.ToLower())
                {
                    //更新本身数据缓存
                    CategoryController.RemoveCategoryCache(Path);
                    CategoryController.RemoveCategoriesCache(Cysania.FileSystem.Path.GetParentPath(Path));
                }
                else
                {
                    //更新（包括相关栏目的）缓存
                    CategoryController.RemoveCategoriesCacheByPattern(Cysania.FileSystem.Path.GetParentPath(Path));
                    // A move changes the child lists under both the new and the old parent, so
                    // both are cleared by pattern.
                    CategoryController.RemoveCategoriesCacheByPattern(Cysania.FileSystem.Path.GetParentPath(OldPath));
                    // OldPath goes into the regex escaped. For "/news/" the pattern is
                    // "^(\S*\s*)/news/(\S*\s*)*$", which matches cache keys containing "/news/"
                    // after at most one space-separated token.
                    string key = "^(\\S*\\s*){0}(\\S*\\s*)*$".Replace("{0}", System.Text.RegularExpressions.Regex.Escape(OldPath));
                    Cysania.Caching.DataCache.RemoveByPattern(key);
                    // Cached document lists matched by the old path are cleared as well.
                    DocumentController.RemoveDocumentsCacheByPathPattern(OldPath);

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除栏目．
        /// </summary>
        public virtual void Delete()
        {
            // Checked before authorization, so even administrators cannot delete the path "/".
            if (this.Path=="/")
            {
                throw new Exception("警告：不能删除系统根目录；");
            }

            //如果当前用户被授权访问删除栏目
            if (!IsAuthorization(PermissionController.DeleteCategory))
            {
                throw new CategoryAccessDeniedException(string.Format(Resources.Exceptions.ResourceManager.GetString("Delete_category_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture), Path));
            }

            // The caches below are cleared after the delete call whatever it returns.
            Cysania.Data.DataProvider.Instance().DeleteCategory(Path);
            CategoryController.RemoveCategoriesCacheByPattern(Cysania.FileSystem.Path.GetParentPath(Path));
            // Same escaped pattern as in Update, built from OldPath, so entries cached under the
            // first loaded path are removed even if Path has changed since.
            string key = "^(\\S*\\s*){0}(\\S*\\s*)*$".Replace("{0}", System.Text.RegularExpressions.Regex.Escape(OldPath));
            Cysania.Caching.DataCache.RemoveByPattern(key);
            DocumentController.RemoveDocumentsCacheByPathPattern(OldPath);
          
        }

        /// <summary>
        /// 更新关系栏目名、路径．
        /// </summary>
        protected void UpdateRelationCategories()
        {
            //如果当前栏目路径发生变化
            if (OldPath.ToLower() != this.Path.ToLower())
            {
                //获取当前栏目所有关系栏目的路径并更新关系栏目的名称、路径
                if (GetRelationPaths(RelationOrderBy.PrimaryToForeign, false).Count > 0)
                {
                    // Relation paths act as prefixes: the related copy of this category sits at
                    // prefix plus OldPath and is moved to prefix plus the new Path with the same
                    // Name. Example: prefix "/en", OldPath "/news/", Path "/archive/news/" moves
                    // "/en/news/" to "/en/archive/news/". GetRelationPaths runs twice here, once
                    // for the count and once for the list.
                    StringCollection paths = GetRelationPaths(RelationOrderBy.PrimaryToForeign, false);
                    foreach (string path in paths)
                    {
                        Category category = CategoryController.GetCategory(path + OldPath);
                        if (category != null)
                        {
                            //建立文件夹
                            CategoryController.CreateDirectory(Cysania.FileSystem.Path.GetParentPath(path + this.Path));
                            //再更新关系栏目的名称、路径
                            category.Name = this.Name;
                            category.Path = path + this.Path;
                            // Each related object is a Category, so its Update repeats the
                            // permission check and runs its own relation and index handling.
                            category.Update();
                        }
                    }
                }
                //删除外键为当前栏目的关联
                if (GetRelationPaths(RelationOrderBy.ForeignToPrimary, true).Count > 0)
                {
                    // Only an entry whose primary path equals OldPath exactly
                    // (onlyCurrentlyCategory true) leads here.
                    Cysania.Data.DataProvider.Instance().DeletePrimaryRelationships(Path);
                }

                // The relationship cache is dropped whenever the path changed, even if no relation
                // was touched.
                CategoryController.RemoveRelationshipsCache();
            }
        }

        /// <summary>
        /// 删除关系栏目．
        /// </summary>
        protected void DeleteRelationCategories()
        {
            //删除当前栏目的关系栏目及其本身
            if (GetRelationPaths(RelationOrderBy.PrimaryToForeign, false).Count > 0)
            {
                // During delete the related copies are found at prefix plus the current Path, and
                // each goes through Category.Delete, which repeats the root and permission checks
                // and cascades to its own relations and index data.
                StringCollection paths = GetRelationPaths(RelationOrderBy.PrimaryToForeign, false);
                foreach (string path in paths)
                {
                    Category category = CategoryController.GetCategory(path + this.Path);
                    if (category != null) category.Delete();
                }
            }
            //删除外键为当前栏目的关联
            if (GetRelationPaths(RelationOrderBy.ForeignToPrimary, true).Count > 0)
            {
                Cysania.Data.DataProvider.Instance().DeletePrimaryRelationships(Path);
            }

            // Cleared on every call, whether or not any relation existed.
            CategoryController.RemoveRelationshipsCache();
        }

        /// <summary>
        /// 删除栏目对应的全文索引数据（非本身delete）．
        /// </summary>
        protected void DeleteIndexData()
        {
            XmlNodeList jobNodes = Cysania.Framework.Jobs.JobsConfiguration.GetJobsConfiguration().JobsList;
            foreach (XmlNode jobNode in jobNodes)
            {
                // XmlNodeList includes comment nodes alongside elements, so they are skipped
                // before attributes are read.
                if (jobNode.NodeType != XmlNodeType.Comment)
                {
                    XmlAttribute pathAttribute = jobNode.Attributes["path"];
                    XmlAttribute typeAttribute = jobNode.Attributes["type"];

                    // The job's type string is resolved by reflection, and only types implementing
                    // IIndex are treated as owning a full-text index.
                    Type job = Type.GetType(typeAttribute.Value);
                    //只对Indexable类型的任务做处理
                    if (job.GetInterface(typeof(IIndex).FullName) != null)
                    {
                        string pathIndexFile = IndexManager.GetIndexFilePath(pathAttribute.Value);
                        //检查索引文件是否存在
                        if (File.Exists(pathIndexFile + "\\segments"))
                        {
                            // Matches when the job indexes OldPath or an ancestor, ignoring case:
                            // job path "/news/" and OldPath "/news/sports/" remove the
                            // "/news/sports/" entries from that job's index. OldPath is used so
                            // entries indexed under the path before a rename are the ones removed.
                            string pathJob = pathAttribute.Value;
                            //如果当前路径或其上级路径内搜索
                            if (OldPath.ToLower().StartsWith(pathJob.ToLower()))
                                Search.Delete(pathJob, OldPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 当栏目更新时要做的事．
        /// </summary>
        protected void WhenUpdate()
        {
            //删除相关文章的全文索引
            DeleteIndexData();
        }

        /// <summary>
		/// 移动栏目到指定路径．
		/// </summary>
        public virtual void MoveTo(string targetPath)
        {
            // The target is repaired first so the equality check and the concatenation use the
            // same form as Path.
            targetPath = Cysania.FileSystem.Path.CheckRepairPath(targetPath);
            // Returns when the target equals this category's own path; this comparison is
            // case-sensitive.
            if (targetPath == this.Path) return;
            // The new path is the target folder plus this category's name from GetPathName.
            // Setting Path leaves OldPath alone, so the virtual Update that follows sees a move
            // and, in Category, carries the related copies along.
            this.Path = targetPath + Cysania.FileSystem.Path.GetPathName(this.Path);
            this.Update();
        }

        /// <summary>
		/// 拷贝栏目到指定路径．
		/// </summary>
        public virtual void CopyTo(CategoryBase category)
        {
            category.CategoryID = this.CategoryID;
            category.CreationDate = this.CreationDate;
            category.Name = this.Name;
            // On a target whose path is still unset this also fixes its OldPath; on a target that
            // already has a path only its current path changes. _ParentCategory is not copied, so
            // the target loads its own.
            category.Path = this.Path;
            category.UpdateDate = this.UpdateDate;
            category.SetPropertyValues(this.PropertyValues);
        }

        /// <summary>
        /// 获取当前栏目的所有关系栏目集合．
        /// </summary>
        /// <returns></returns>
        internal virtual NameValueCollection GetRelationships(RelationOrderBy orderBy, bool onlyCurrentlyCategory)
        {
            // The controller's map is keyed by primary path; each value holds that primary's
            // related paths.
            NameValueCollection primaryCategoryPaths = CategoryController.GetRelationships(orderBy);
            NameValueCollection relationPaths = new NameValueCollection();

            foreach (string primaryPath in primaryCategoryPaths.Keys)
            {
                // With onlyCurrentlyCategory only the entry for OldPath itself is kept; otherwise
                // every key that is a case-insensitive prefix of OldPath, so relations declared on
                // "/news/" also apply to "/news/sports/".
                if (onlyCurrentlyCategory)
                {
                    if (OldPath.ToLower() == primaryPath.ToLower())
                    {
                        relationPaths.Add(primaryPath, primaryCategoryPaths[primaryPath]);
                    }
                }
                else
                {
                    if (OldPath.StartsWith(primaryPath, true, System.Globalization.CultureInfo.CurrentCulture))
                    {
                        relationPaths.Add(primaryPath, primaryCategoryPaths[primaryPath]);
                    }
                }
            }



            return relationPaths;
        }

        /// <summary>
        /// 以orderBy的方式获取关系栏目的路径集合．
        /// </summary>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        public virtual StringCollection GetRelationPaths(RelationOrderBy orderBy, bool onlyCurrentlyCategory)
        {
            NameValueCollection relationPaths = GetRelationships(orderBy, onlyCurrentlyCategory);
            StringCollection pathCollection = new StringCollection();
            for (int i = 0; i < relationPaths.Count; i++)
            {
                // NameValueCollection's indexer joins all values under a key with commas, so
                // splitting recovers each related path.
                string[] pathArray = relationPaths[i].Split(new char[1] { ',' });
                foreach (string path in pathArray)
                {
                    // Duplicates and paths that are prefixes of OldPath are left out, and kept
                    // paths are stored lower-cased.
                    if (!pathCollection.Contains(path))
                    {
                        if (!OldPath.StartsWith(path, true, System.Globalization.CultureInfo.CurrentCulture))
                            pathCollection.Add(path.ToLower());
                    }
                }
            }
            return pathCollection;
        }

        /// <summary>
        /// 获取当前栏目的所有关系栏目实体集合．
        /// </summary>
        /// <returns></returns>
        public virtual CategoryCollection GetRelationCategories()
        {
            CategoryCollection categories = new CategoryCollection();
            StringCollection paths = GetRelationPaths(RelationOrderBy.PrimaryToForeign, false);
            // Each relation path is looked up directly as a category, and whatever GetCategory
            // returns is added.
            foreach (string path in paths) categories.Add(CategoryController.GetCategory(path));
            return categories;
        }

        /// <summary>
        /// 获取当前栏目的所有主关系栏目实体集合．
        /// </summary>
        public virtual CategoryCollection GetPrimaryRelationCategories()
        {
            CategoryCollection categories = new CategoryCollection();
            // Same as GetRelationCategories, but the relations are read in the foreign-to-primary
            // direction.
            StringCollection paths = GetRelationPaths(RelationOrderBy.ForeignToPrimary, false);
            foreach (string path in paths) categories.Add(CategoryController.GetCategory(path));
            return categories;
        }

        /// <summary>
        /// 为当前栏目指定栏目外键，并建立关系（主键为当前栏目）．
        /// </summary>
        /// <param name="foreignPath"></param>
        public virtual void AddRelationship(string foreignPath)
        {
            // This category's Path is registered as the primary and foreignPath as the related
            // side.
            CategoryController.AddRelationship(Path, foreignPath);
        }

        /// <summary>
        /// 为当前栏目移除指定外键的关系．
        /// </summary>
        /// <param name="foreignPath"></param>
        public virtual void DeleteRelationship(string foreignPath)
        {
            CategoryController.DeleteRelationship(Path, foreignPath);
        }

        /// <summary>
        /// 获取当前栏目关系栏目的指定类型的文章集．
        /// </summary>
        public virtual DocumentSet GetRelationDocuments(string relationPath, int pageIndex, int pageSize, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            // Example: relationPath "/en" and Path "/news/" give "/en/news/" after repair; if no
            // category exists there, an empty DocumentSet is returned and no document query runs.
            string relativePath = Cysania.FileSystem.Path.CheckRepairPath(relationPath + Path);
            //如果关系栏目不存在，则返回空集合
            if (!CategoryController.Exists(relativePath)) return new DocumentSet(0);

            return DocumentController.GetDocuments(relativePath, pageIndex, pageSize, orderBy, sortOrder);
        }

        /// <summary>
        /// 获取当前栏目关系栏目的文章集．
        /// </summary>
        public virtual DocumentSet GetRelationDocuments(string relationPath, string typeName, int pageIndex, int pageSize, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            // Same lookup as the overload above, filtered to documents of typeName.
            string relativePath = Cysania.FileSystem.Path.CheckRepairPath(relationPath + Path);
            //如果关系栏目不存在，则返回空集合
            if (!CategoryController.Exists(relativePath)) return new DocumentSet(0);

            return DocumentController.GetDocuments(relativePath, typeName, pageIndex, pageSize, orderBy, sortOrder);
        }

        /// <summary>
        /// 获取指定栏目的直接子栏目集合．
        /// </summary>
        /// <returns></returns>
        public CategoryCollection GetChildCategories()
        {
            // These queries read Path, so they throw PathNullityException while the path is unset.
            return CategoryController.GetChildCategories(Path);
        }

        /// <summary>
        /// 获取当前栏目的兄弟栏目集合．
        /// </summary>
        /// <returns></returns>
        public CategoryCollection GetSiblingCategories()
        {
            return CategoryController.GetSiblingCategories(this.Path);
        }

        /// <summary>
		/// 获取仅属于当前栏目的文章集．
		/// </summary>
		/// <returns></returns>
        public DocumentCollection GetDocumentsOnlySelf()
        {
            return DocumentController.GetAllDocuments(Path);
        }

        /// <summary>
        /// 获取所有属于当前栏目和及其子栏目的文章集．
        /// </summary>
        /// <param name="topRecords"></param>
        /// <returns></returns>
        public DocumentCollection GetDocuments(int topRecords)
        {
            return DocumentController.GetDocuments(Path, topRecords);
        }

        /// <summary>
        /// 获取所有属于当前栏目和及其子栏目的文章集，经过分页处理．
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DocumentSet GetDocuments(int pageIndex, int pageSize)
        {
            return DocumentController.GetDocuments(Path, pageIndex, pageSize);
        }

        /// <summary>
        /// 获取指定类型的属于当前栏目的文章集．
        /// </summary>
        /// <param name="topRecords"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public DocumentCollection GetDocuments(string typeName, int topRecords)
        {
            return DocumentController.GetDocuments(Path, typeName, topRecords);
        }

        /// <summary>
        /// 获取指定类型的属于当前栏目的文章集，经过分页处理．
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public DocumentSet GetDocuments(string typeName, int pageIndex, int pageSize)
        {
            return DocumentController.GetDocuments(Path, typeName, pageIndex, pageSize);
        }

        /// <summary>
        /// 获取指定类型的属于当前栏目和其子栏目的文章集．
        /// </summary>
        /// <param name="typeNames"></param>
        /// <param name="topRecords"></param>
        /// <returns></returns>
        public DocumentCollection GetDocuments(string[] typeNames, int topRecords)
        {
            return DocumentController.GetDocuments(Path, typeNames, topRecords);
        }

        /// <summary>
        /// 获取指定类型的属于当前栏目和其子栏目的文章集，经过分页处理．
        /// </summary>
        /// <param name="typeNames"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DocumentSet GetDocuments(string[] typeNames, int pageIndex, int pageSize)
        {
            return DocumentController.GetDocuments(Path, typeNames, pageIndex, pageSize);
        }

	}
}
