/*
 * Manages document types and type columns for each path, reading them through the data provider
 * and keeping each path's list in the shared cache. A read builds a key from the repaired path and
 * goes to the provider only when the cache has no entry. Each write goes to the provider first and
 * then drops the cached lists for that path and its descendants, so the next read reloads.
 * Single-item lookups scan the cached list and see changes only after that invalidation.
 */
using System;
using System.Text;

using Cysania.Data;
using Cysania.Caching;
using Cysania.Resources;
using Cysania.Security;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 文档库管理类。负责文档库的创建、删除及增删改查各种操作。
    /// </summary>
    public sealed class TypeController
    {
        /// <summary>
        /// {0} takes the path; RemoveCacheByPattern builds its expression from this same format, so
        /// the two must change together.
        /// </summary>
        private const string TYPES_CACHE_KEY = "GetTypes-path:{0}";
        private const string TYPECOLUMNKEY = "TypesColumn-path:{0}";
        public static TypeCollection GetTypes(string path)
        {
            // The key uses the path as returned by Path.CheckRepairPath, not the caller's raw
            // text.
            path = Path.CheckRepairPath(path);
            string cacheKey = string.Format(TYPES_CACHE_KEY,path );
            TypeCollection typeCols = null;
            typeCols = (TypeCollection)DataCache.GetItem(cacheKey);
            // A null from the cache counts as a miss. The loaded list is cached with no expiry, so
            // it lives until a write below clears it or the cache evicts it.
            if (typeCols == null)
            {
                typeCols = DataProvider.Instance().GetTypes(path);
                DataCache.Insert(cacheKey, typeCols);
            }
            return typeCols;
        }

        /// <summary>
        /// 得到指定名称的类型
        /// </summary>
        /// <param name="typeName">类型名称</param>
        /// <returns>类型对象</returns>
        public static TypeInfo GetType(string path, string typeName)
        {
            TypeCollection typeCols = GetTypes(path);
            if (typeCols.Count > 0)
            {
                foreach (TypeInfo type in typeCols)
                {
                    // Names are compared ignoring case through ToLower; a null typeName throws
                    // here once the list has any entries.
                    if (type.Name.ToLower() == typeName.ToLower())
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 根据类型ID返回类型
        /// </summary>
        /// <param name="typeID">类型ID</param>
        /// <returns>类型对象</returns>
        public static TypeInfo GetType(string path, int typeID)
        {
            TypeCollection typeCols = GetTypes(path);
            if (typeCols.Count > 0)
            {
                foreach (TypeInfo type in typeCols)
                {
                    if (type.TypeID == typeID)
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 判断是否已存在文档类型
        /// </summary>
        /// <param name="typeName">文档类型名称</param>
        /// <returns>true 存在，false 不存在</returns>
        public static bool Exists(string path, string typeName)
        {
            if (GetType(path, typeName) != null)
                return true;
            else
                return false;
        }

        public static void CreateType(string path, string typeName)
        {
            TypeInfo type = new TypeInfo();
            type.Path = path;
            type.Name = typeName;
            CreateType(type);
        }

        /// <summary>
        /// 创建文档类型
        /// </summary>
        /// <param name="type">类型对象</param>
        public static void CreateType(TypeInfo type)
        {
            // The duplicate check reads the cached list, so it works on the data as of the last
            // invalidation.
            if (Exists(type.Path, type.Name) == true)
            {
                //类型已存在。
                string messege = Cysania.Resources.Exceptions.ResourceManager.GetString(
                    "Type_exists",
                    System.Threading.Thread.CurrentThread.CurrentCulture);

                throw new TypeExistsException(
                    string.Format(messege, type.Name));
            }

            // The cache is cleared only after the provider call returns; if the call throws, the
            // cached list stays as it was.
            DataProvider.Instance().CreateDocumentType(type);

            RemoveCacheByPattern(type.Path);
        }

        /// <summary>
        /// 删除文档类型
        /// </summary>
        /// <param name="typeName">类型名称</param>
        public static void DeleteType(string path, string typeName)
        {
            // An unknown name is ignored without error.
            TypeInfo type = GetType(path, typeName);
            if (type != null)
            {
                DeleteType(type);
            }
        }

        /// <summary>
        /// 删除文档类型
        /// </summary>
        /// <param name="type">类型对象</param>
        public static void DeleteType(TypeInfo type)
        {
            // Deletes only when a type of that name exists at the path; the delete itself goes by
            // TypeID.
            if (Exists(type.Path, type.Name) == true)
            {
                DataProvider.Instance().DeleteDocumentType(type.TypeID );

                RemoveCacheByPattern(type.Path);
            }
        }

        /// <summary>
        /// 更新文档类型
        /// </summary>
        /// <param name="type">类型对象</param>
        public static void UpdateType(TypeInfo type)
        {
            bool exist = Exists(type.Path, type.Name);
            if (exist == true)
            {
                // The name is taken at this path, which is allowed only when the holder is this
                // same type; e.g. renaming type 5 to "News" passes if "News" is type 5 and throws
                // if it is type 7.
                exist = GetType(type.Path, type.Name).TypeID == type.TypeID;
                if (exist == false)
                {
                    //类型已存在。
                    string messege = Cysania.Resources.Exceptions.ResourceManager.GetString(
                        "Type_exists",
                        System.Threading.Thread.CurrentThread.CurrentCulture);

                    throw new TypeExistsException(
                        string.Format(messege, type.Name));
                }
            }
            DataProvider.Instance().UpdateDocumentType(type);

            RemoveCacheByPattern(type.Path);
        }



        /// <summary>
        /// 添加文档到类型
        /// </summary>
        /// <param name="documentID">文档对象ID</param>
        /// <param name="typeID">类型对象ID</param>
        public static void AddDocumentToType(Guid documentID, int typeID)
        {
            //添加文档到类型
            DataProvider.Instance().AddDocumentToType(documentID, typeID);
        }

        /// <summary>
        /// 清除Document的所有Type
        /// </summary>
        /// <param name="documentID">文档ID</param>
        public static void ClearDocumentTypes(Guid documentID)
        {
            //清除Document的所有Type
            DataProvider.Instance().ClearDocumentTypes(documentID);
        }

        /// <summary>
        /// 返回Document所属的Types集合
        /// </summary>
        /// <param name="documentID">文档ID</param>
        /// <returns>Document所属的Types集合</returns>
        public static TypeCollection GetTypesForDocument(Guid documentID)
        {
            //返回Document所属的Types集合
            return DataProvider.Instance().GetTypesForDocument(documentID);
        }

        /// <summary>
        /// Example: path "/a/" gives ^GetTypes-path:/a/(\S*\s*)*$, which removes the lists cached
        /// for "/a/" and "/a/b/" alike.
        /// </summary>
        internal static void RemoveCacheByPattern(string path)
        {
            // The path is escaped, so it is matched as written. The trailing group accepts any
            // characters, so all descendant paths are cleared too.
            string pattern = "^" + string.Format(TYPES_CACHE_KEY,System.Text.RegularExpressions.Regex.Escape(path)) + @"(\S*\s*)*$";
            DataCache.RemoveByPattern(pattern);
        }

        
        #region TypeColumn

        public static void CreateTypeColumn(TypeColumn column)
        {
            DataProvider.Instance().CreateTypeColumn(column);
            // This also clears the type lists for the column's path.
            RemoveTypeColumnCacheByPattern(column.Path);
        }

        public static void DeleteTypeColumn(int typeColumnID)
        {
            // Non-positive IDs are ignored without error.
            if (typeColumnID > 0)
            {
                DataProvider.Instance().DeleteTypeColumn(typeColumnID);
                // The column's path is not known here, so "/" is passed; that clears the column
                // and type lists under every path that begins with "/".
                RemoveTypeColumnCacheByPattern("/");
            }
        }

        public static void UpdateTypeColumn(TypeColumn column)
        {
            // A null column is ignored.
            if (column != null)
            {
                DataProvider.Instance().UpdateTypeColumn(column);
                RemoveTypeColumnCacheByPattern(column.Path);
            }
        }

        public static TypeColumnCollection GetTypeColumns(string path)
        {
            path = Path.CheckRepairPath(path);
            string cacheKey = string.Format(TYPECOLUMNKEY, path);
            TypeColumnCollection columnCols = null;

            // Same cache-then-provider read as GetTypes, under the column key format.
            columnCols = (TypeColumnCollection)Cysania.Caching.DataCache.GetItem(cacheKey);
            if (columnCols == null)
            {
                columnCols = Cysania.Data.DataProvider.Instance().GetTypeColumns(path);
                Cysania.Caching.DataCache.Insert(cacheKey, columnCols);
            }
            return columnCols;
        }

        public static TypeColumn GetTypeColumn(string path, int columnID)
        {
            TypeColumnCollection columnCols = GetTypeColumns(path);
            // A linear scan of the cached list; null when no column has the ID.
            foreach (TypeColumn column in columnCols)
            {
                if (column.ID == columnID)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Filters the cached list for the path into a new collection, so changing the result does
        /// not change the cache; column must not be null.
        /// </summary>
        public static TypeCollection GetTypes(string path, TypeColumn column)
        {
            TypeCollection allTypes = GetTypes(path);
            TypeCollection finallyTypes = new TypeCollection();
            foreach (TypeInfo type in allTypes)
            {
                if (type.TypeColumnID == column.ID)
                {
                    finallyTypes.Add(type);
                }
            }
            return finallyTypes;
        }

        internal static void RemoveTypeColumnCacheByPattern(string path)
        {
            // Built the same way as the type pattern: the path is escaped and the tail matches
            // descendant paths.
            string pattern = "^" + string.Format(TYPECOLUMNKEY, System.Text.RegularExpressions.Regex.Escape(path)) + @"(\S*\s*)*$";
            DataCache.RemoveByPattern(pattern);
            // The type lists for the same prefix are cleared as well, so a column change also
            // makes types reload.
            RemoveCacheByPattern(path);
        }
        #endregion
    }
}
