/*
 * Adds the category URL and chains follow-up work onto the base update and delete: after a
 * successful base update it renames related categories and drops full-text index entries, and
 * after a base delete it deletes related categories and their index data.
 */
using System;

using Cysania;
using Cysania.Security.Permissions;

namespace Cysania.FileSystem
{
	/// <summary>
    /// 栏目实体．
	/// </summary>
	[Serializable]
	public class Category:CategoryBase
	{
		/// <summary>
		/// Category的构造函数.
		/// </summary>
		public Category()
		{
		}

        /// <summary>
        /// 获取栏目URL．
        /// </summary>
        /// <returns></returns>
        public string Url
        {
            get { return Globals.ApplicationPath + Path + "default.aspx"; }
        }

        /// <summary>
        /// 栏目的属性更改时更新CategoryCache中的缓存．
        /// </summary>
        public override bool Update()
        {
            if (base.Update())
            {
                //更新相关栏目
                UpdateRelationCategories();
                //删除相关文章的全文索引
                WhenUpdate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除栏目．
        /// </summary>
        public override void Delete()
        {
            // base.Delete throws for the root path or a missing permission, so in those cases
            // relations and index data stay untouched.
            base.Delete();
            //删除相关栏目
            DeleteRelationCategories();
            //删除所有相关文章的全文索引
            DeleteIndexData();
        }
	}
}
