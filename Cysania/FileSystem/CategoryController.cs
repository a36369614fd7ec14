/*
 * Reads categories, child category lists and category relationships through the data provider, and
 * keeps each result in DataCache under a key built from the path so that later reads skip the
 * provider. Paths go through Path.CheckRepairPath before they become keys, so each spelling the
 * repair accepts maps to one key. The internal helpers add or remove those entries.
 * AddRelationship and DeleteRelationship clear the relationship entry themselves, so the next
 * GetRelationships reloads it. The relationship cache holds "primaryPath,foreignPath" strings,
 * which GetRelationships splits into a NameValueCollection in either direction.
 */
using System;
using System.Collections.Specialized;
using Cysania.Caching;
using Cysania.Data;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 栏目控制器：读取栏目、子栏目与栏目关系，并维护它们的缓存．
    /// </summary>
    public static class CategoryController
    {
        #region 缓存键
        /// <summary>
        /// 缓存键 (单个栏目)
        /// </summary>
        private const string _CategoryCacheKey = "category-path:{0}";
        /// <summary>
        /// 缓存键 (子栏目集合)
        /// </summary>
        private const string _CategoriesCacheKey = "categories-path:{0}";
        /// <summary>
        /// 缓存键 (指定路径及其下级路径的子栏目集合)
        /// </summary>
        private const string _RemoveCategoriesCacheByPattern = @"^categories-path:{0}(\S*\s*)*$";
        /// <summary>
        /// 缓存键 (所有栏目关系，每项为 "primaryPath,foreignPath")
        /// </summary>
        private const string _RelationshipsCacheKey = "relationships";
        #endregion

        /// <summary>
        /// 系统根目录．
        /// </summary>
        public static string SystemRootPath
        {
            get { return "/"; }
        }

        /// <summary>
        /// 获取栏目，不存在时返回null．
        /// </summary>
        public static Category GetCategory(string path)
        {
            // Repaired first so that the cache key and the provider query both use the same path.
            path = Path.CheckRepairPath(path);
            Category category = DataCache.GetItem(string.Format(_CategoryCacheKey, path)) as Category;
            // A category that is not found is not cached, so each lookup of a missing path queries
            // the provider again.
            if (category == null)
            {
                category = DataProvider.Instance().GetCategory(path);
                if (category != null) InsertCategoryToCache(path, category);
            }
            return category;
        }

        /// <summary>
        /// 获取指定栏目的直接子栏目集合．
        /// </summary>
        public static CategoryCollection GetChildCategories(string path)
        {
            path = Path.CheckRepairPath(path);
            string cacheKey = string.Format(_CategoriesCacheKey, path);
            CategoryCollection categories = (CategoryCollection)DataCache.GetItem(cacheKey);
            if (categories == null)
            {
                categories = DataProvider.Instance().GetCategories(path);
                // An empty collection from the provider is inserted as well, so a category with no
                // children is not queried again while the entry lasts.
                DataCache.Insert(cacheKey, categories);
            }
            return categories;
        }

        /// <summary>
        /// 获取指定栏目的兄弟栏目集合（不含其本身）．
        /// </summary>
        public static CategoryCollection GetSiblingCategories(string path)
        {
            path = Path.CheckRepairPath(path);
            CategoryCollection siblings = new CategoryCollection();
            // The root has no parent, so it has no siblings and an empty collection is returned.
            if (path == SystemRootPath) return siblings;
            foreach (Category category in GetChildCategories(Path.GetParentPath(path)))
            {
                // The comparison is made on lower-cased paths, so "/News/" and "/news/" count as
                // the same category and the path itself is left out.
                if (category.Path.ToLower() != path.ToLower()) siblings.Add(category);
            }
            return siblings;
        }

        /// <summary>
        /// 栏目是否存在．
        /// </summary>
        public static bool Exists(string path)
        {
            return GetCategory(path) != null;
        }

        /// <summary>
        /// 依次建立路径中尚不存在的各级栏目，栏目名称取其路径名．
        /// </summary>
        public static void CreateDirectory(string path)
        {
            // Walks the levels that Path.GetParentPaths gives for the repaired path and creates
            // only the ones Exists reports as missing. Each new category is named by
            // Path.GetPathName of its own level.
            foreach (string p in Path.GetParentPaths(Path.CheckRepairPath(path)))
            {
                // Exists goes through GetCategory, so a level that is already cached is skipped
                // without a provider query.
                if (Exists(p)) continue;
                Category category = new Category();
                category.Path = p;
                category.Name = Path.GetPathName(p);
                category.Create();
            }
        }

        #region 栏目关系
        /// <summary>
        /// 获取所有栏目关系：PrimaryToForeign 以主键路径为键、外键路径为值，ForeignToPrimary 反之；同一键的多个值以逗号相连．
        /// </summary>
        public static NameValueCollection GetRelationships(RelationOrderBy orderBy)
        {
            // The raw list is cached once and serves both orderings; each call builds a new
            // NameValueCollection from it.
            StringCollection relationships = (StringCollection)DataCache.GetItem(_RelationshipsCacheKey);
            if (relationships == null)
            {
                relationships = DataProvider.Instance().GetRelationships();
                DataCache.Insert(_RelationshipsCacheKey, relationships);
            }
            NameValueCollection paths = new NameValueCollection();
            foreach (string relationship in relationships)
            {
                // For example, "/news/,/sports/" gives key "/news/" with value "/sports/" under
                // PrimaryToForeign, and the reverse under ForeignToPrimary.
                // NameValueCollection.Add joins repeated keys, so a second pair "/news/,/tech/"
                // reads back as "/sports/,/tech/".
                string[] pair = relationship.Split(',');
                if (orderBy == RelationOrderBy.PrimaryToForeign)
                    paths.Add(pair[0], pair[1]);
                else
                    paths.Add(pair[1], pair[0]);
            }
            return paths;
        }

        /// <summary>
        /// 建立栏目关系．
        /// </summary>
        public static void AddRelationship(string primaryPath, string foreignPath)
        {
            DataProvider.Instance().AddRelationship(primaryPath, foreignPath);
            // Removes the cached list after the write, so the next GetRelationships reads the new
            // state from the provider.
            RemoveRelationshipsCache();
        }

        /// <summary>
        /// 删除栏目关系．
        /// </summary>
        public static void DeleteRelationship(string primaryPath, string foreignPath)
        {
            DataProvider.Instance().DeleteRelationship(primaryPath, foreignPath);
            // Cleared here for the same reason as in AddRelationship.
            RemoveRelationshipsCache();
        }
        #endregion

        #region 栏目缓存（内部方法）
        /// <summary>
        /// The key uses the path exactly as given, so callers must pass the repaired form that
        /// GetCategory uses, or the entry will not be found.
        /// </summary>
        internal static void InsertCategoryToCache(string path, CategoryBase category)
        {
            DataCache.Insert(string.Format(_CategoryCacheKey, path), category);
        }

        internal static void RemoveCategoryCache(string path)
        {
            DataCache.Remove(string.Format(_CategoryCacheKey, path));
        }

        /// <summary>
        /// Removes only the child list of this exact path; RemoveCategoriesCacheByPattern also
        /// covers the paths below it.
        /// </summary>
        internal static void RemoveCategoriesCache(string path)
        {
            DataCache.Remove(string.Format(_CategoriesCacheKey, path));
        }

        internal static void RemoveCategoriesCacheByPattern(string path)
        {
            // The path is regex-escaped and anchored at the start of the key, so "/news/" removes
            // the child list of "/news/" and of any path that begins with it, such as
            // "/news/world/".
            DataCache.RemoveByPattern(string.Format(_RemoveCategoriesCacheByPattern, System.Text.RegularExpressions.Regex.Escape(path)));
        }

        internal static void RemoveRelationshipsCache()
        {
            DataCache.Remove(_RelationshipsCacheKey);
        }
        #endregion
    }
}
