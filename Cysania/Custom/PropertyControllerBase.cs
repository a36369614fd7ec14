/*
 * Manages custom properties and property columns for one Identifier, which subclasses supply to
 * keep their data apart. Reads go through DataCache under keys built from Identifier and the
 * repaired path, loading from DataProvider on a miss. Every add, update or delete writes through
 * DataProvider and then drops cached entries whose keys extend the affected path. Clearing column
 * caches also clears property caches for the same path.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Cysania.FileSystem;
using Cysania.Caching;
using Cysania.Data;
using Cysania.Resources;
using System.Threading;

namespace Cysania.Custom
{
    public abstract class PropertyControllerBase
    {
        #region 自定义属性

        /// <summary>
        /// Example: Identifier Doc and path /a/ give the key
        /// CustomProperties-Identifier:Doc-path:/a/; RemoveCacheByPattern builds the same prefix.
        /// </summary>
        private string CUSTOMPROPERTIESKEY = "CustomProperties-Identifier:{0}-path:{1}";

        protected internal abstract string Identifier
        {
            get;
        }

        /// <summary>
        /// 添加自定义属性
        /// </summary>
        /// <param name="property">自定义属性实体</param>
        public virtual void AddCustomProperty(CustomProperty property)
        {
            // Exists compares names ignoring case, so adding Title where title already exists on
            // the path throws.
            if (this.Exists(property.Path, property.Name))
            {
                string propertyExits = Exceptions.ResourceManager.GetString("CustomPropertyAlreadyExists", System.Threading.Thread.CurrentThread.CurrentCulture);
                throw new CustomPropertyExistsException(string.Format(propertyExits, property.Name));
            }
            DataProvider.Instance().AddCustomProperty(property, this.Identifier);
            // The cache is cleared only after the insert, so the next read reloads the list
            // including the new property.
            RemoveCacheByPattern(property.Path);
        }

        /// <summary>
        /// 删除自定义属性，根据属性路径和属性名称
        /// </summary>
        /// <param name="path">属性路径</param>
        /// <param name="name">属性名称</param>
        public virtual void DeleteCustomProperty(string path, string name)
        {
            // Unknown names are ignored, and deleting by entity checks again that the property
            // exists before removing it by CustomPropertyID.
            CustomProperty property = this.GetCustomProperty(path, name);
            if (property != null)
            {
                DeleteCustomProperty(property);
            }
        }

        /// <summary>
        /// 删除自定式属性
        /// </summary>
        /// <param name="property">自定义属性实体</param>
        public virtual void DeleteCustomProperty(CustomProperty property)
        {
            // The existence check uses path and name, but the row removed is chosen by
            // CustomPropertyID.
            if (this.Exists(property.Path, property.Name))
            {
                DataProvider.Instance().DeleteCustomProperty(property.CustomPropertyID);
                RemoveCacheByPattern(property.Path);
            }
        }

        /// <summary>
        /// 更新自定义属性
        /// </summary>
        /// <param name="property">自定义属性实体</param>
        public virtual void UpdateCustomProperty(CustomProperty property)
        {
            if (this.Exists(property.Path, property.Name))
            {
                // A name match with a different ID means another property already uses that name
                // on the path; caches for both paths are cleared before throwing.
                if (this.GetCustomProperty(property.Path, property.Name).CustomPropertyID != property.CustomPropertyID)
                {
                    this.RemoveCacheByPattern(property.Path);
                    this.RemoveCacheByPattern(property.OldPath);
                    string propertyExits = Exceptions.ResourceManager.GetString("CustomPropertyAlreadyExists", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new CustomPropertyExistsException(string.Format(propertyExits, property.Name));
                }
            }
            // Both the new path and OldPath are cleared, so moving a property between paths leaves
            // neither list stale.
            DataProvider.Instance().UpdateCustomProperty(property);
            this.RemoveCacheByPattern(property.Path);
            this.RemoveCacheByPattern(property.OldPath);
        }

        /// <summary>
        /// 获取某种类型文件的自定义属性，根据属性路径和标识符
        /// </summary>
        /// <param name="path">属性路径</param>
        /// <returns></returns>
        public virtual CustomPropertyCollection GetCustomProperties(string path)
        {
            // Repairing the path first keeps the cache key in the same form as the path passed to
            // DataProvider.
            path = Path.CheckRepairPath(path);
            string cacheKey = string.Format(CUSTOMPROPERTIESKEY, Identifier, path);
            CustomPropertyCollection properties = null;
            properties = (CustomPropertyCollection)DataCache.GetItem(cacheKey);
            // On a miss, the list is loaded from DataProvider and inserted under the key.
            if (properties == null)
            {
                properties = DataProvider.Instance().GetCustomProperties(path, this.Identifier);
                DataCache.Insert(cacheKey, properties);
            }
            return properties;
        }

        /// <summary>
        /// 获取某个文件类型下面的属性
        /// </summary>
        /// <param name="path">属性路径</param>
        /// <param name="name">属性名称</param>
        /// <returns></returns>
        public virtual CustomProperty GetCustomProperty(string path, string name)
        {
            CustomPropertyCollection collection = this.GetCustomProperties(path);
            if (collection.Count > 0)
            {
                foreach (CustomProperty property in collection)
                {
                    // Names are compared through ToLower; the first match is returned, and null
                    // when none matches.
                    if (property.Name.ToLower() == name.ToLower())
                        return property;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据属性路径判断属性是否存在
        /// </summary>
        /// <param name="path">属性路径</param>
        /// <param name="name">属性名称</param>
        /// <returns></returns>
        public virtual bool Exists(string path, string name)
        {
            if (this.GetCustomProperty(path, name) != null)
                return true;
            return false;
        }

        protected internal virtual void RemoveCacheByPattern(string path)
        {
            // Only the path is regex-escaped; the trailing (\S*\s*)*$ matches any remaining text,
            // so path /a/ removes the keys for /a/ and /a/b/ alike.
            string pattern = "^" + string.Format(CUSTOMPROPERTIESKEY, Identifier, System.Text.RegularExpressions.Regex.Escape(path)) + @"(\S*\s*)*$";
            DataCache.RemoveByPattern(pattern);
        }

        #endregion

        #region 自定义属性栏目

        /// <summary>
        /// Column cache key, formatted like the property key but with a different prefix, so the
        /// two anchored patterns never remove each other's entries.
        /// </summary>
        private string PROPERTYCOLUMNKEY = "PropertyColumn-Identifier:{0}-path:{1}";

        public virtual void CreatePropertyColumn(PropertyColumn column)
        {
            DataProvider.Instance().CreatePropertyColumn(column, this.Identifier);
            this.RemovePropertyColumnCacheByPattern(column.Path);
        }

        public virtual void DeletePropertyColumn(int propertyColumnID)
        {
            // IDs of zero or less are ignored. Only the ID is known here, so caches are cleared
            // for every path beginning with /.
            if (propertyColumnID > 0)
            {
                DataProvider.Instance().DeletePropertyColumn(propertyColumnID);
                this.RemovePropertyColumnCacheByPattern("/");
            }
        }

        public virtual void UpdatePropertyColumn(PropertyColumn column)
        {
            if (column != null)
            {
                DataProvider.Instance().UpdatePropertyColumn(column);
                this.RemovePropertyColumnCacheByPattern(column.Path);
            }
        }

        /// <summary>
        /// 根据路径获取若干个自定义属性表
        /// </summary>
        /// <param name="path">路径，可支持物理和虚拟</param>
        /// <returns></returns>
        public virtual PropertyColumnCollection GetPropertyColumns(string path)
        {
            path = Path.CheckRepairPath(path);
            string cacheKey = string.Format(PROPERTYCOLUMNKEY, Identifier, path);
            PropertyColumnCollection columns = null;
            columns = (PropertyColumnCollection)DataCache.GetItem(cacheKey);
            if (columns == null)
            {
                columns = DataProvider.Instance().GetPropertyColumns(path, this.Identifier);
                DataCache.Insert(cacheKey, columns);
            }
            return columns;
        }
        /// <summary>
        /// Linear search by Id over the cached columns for the path; returns null when no column
        /// has that Id.
        /// </summary>
        public virtual PropertyColumn GetPropertyColumn(string path, int columnID)
        {
            PropertyColumnCollection columns = this.GetPropertyColumns(path);
            foreach (PropertyColumn column in columns)
            {
                if (column.Id == columnID)
                {
                    return column;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a new collection of the path's properties whose PropertyColumnID equals
        /// column.Id; column must not be null.
        /// </summary>
        public virtual CustomPropertyCollection GetProperties(string path, PropertyColumn column)
        {
            CustomPropertyCollection properties = this.GetCustomProperties(path);
            CustomPropertyCollection collection = new CustomPropertyCollection();
            foreach (CustomProperty property in properties)
            {
                if (property.PropertyColumnID == column.Id)
                {
                    collection.Add(property);
                }
            }
            return collection;
        }

        protected internal virtual void RemovePropertyColumnCacheByPattern(string path)
        {
            // Uses the column key in the same pattern shape as RemoveCacheByPattern.
            string pattern = "^" + string.Format(PROPERTYCOLUMNKEY, Identifier, System.Text.RegularExpressions.Regex.Escape(path)) + @"(\S*\s*)*$";
            DataCache.RemoveByPattern(pattern);
            this.RemoveCacheByPattern(path);
        }

        #endregion
    }
}
