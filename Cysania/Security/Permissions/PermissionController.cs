/*
 * Loads, checks and changes the role permissions set on a path, and names the permission kinds as
 * fixed strings. Each path's permissions are cached in the shared data cache and loaded from the
 * data provider on a miss; GetPermission and Exists search that cached collection. Every write
 * goes to the data provider and then evicts the cache entries for the affected path and the paths
 * under it.
 */
using System;

namespace Cysania.Security.Permissions
{
	public static class PermissionController
	{
		private const string permissionsCacheKey = "GetPermissions-path:{0}";

		public static string ReadDocument
		{
			get{ return "ReadDocument"; }
		}
		public static string ListDocuments
		{
			get{ return "ListDocument"; }
		}
		public static string CreateDocument
		{
			get{ return "CreateDocument"; }
		}
		public static string EditDocument
		{
			get{ return "EditDocument"; }
		}
		public static string DeleteDocument
		{
			get{ return "DeleteDocument"; }
		}
		public static string ManageDocuments
		{
			get{ return "ManageDocuments"; }
		}


		public static string ReadCategory
		{
			get{ return "ReadCategory"; }
		}
		public static string CreateCategory
		{
			get{ return "CreateCategory"; }
		}
		public static string EditCategory
		{
			get{ return "EditCategory"; }
		}
		public static string DeleteCategory
		{
			get{ return "DeleteCategory"; }
		}


		public static PermissionCollection GetPermissions(string path)
		{
			string permissionsKey = string.Format(permissionsCacheKey, path);
			PermissionCollection _Permissions = null;

			//Look in the cache
			_Permissions = (PermissionCollection)Caching.DataCache.GetItem(permissionsKey);
			if(_Permissions == null)
			{
				//Retrieve from datastore
				_Permissions = Data.DataProvider.Instance().GetPermissions(path);
				//Add to the Cache
				Caching.DataCache.Insert(permissionsKey, _Permissions);
			}
			return _Permissions;
		}

		public static PermissionInfo GetPermission(string path, string roleName)
		{
			PermissionCollection _Permissions = GetPermissions(path);
            foreach (PermissionInfo _Permission in _Permissions)
            {
                // Role names are compared after ToLower on both sides, not through the
                // collection's indexer, and the first match in collection order is returned.
                if (_Permission.RoleName.ToLower() == roleName.ToLower())
                    return _Permission;
            }
			return null;
		}

		public static void AddPermission(PermissionInfo permissionInfo)
		{
			// A permission with no property values is refused before anything is stored.
			if(permissionInfo.PropertyValues.Count < 1)
				throw new Exception("未设置系统权限；");
			Data.DataProvider.Instance().AddPermission(permissionInfo);
			// Eviction starts from the system root path rather than the permission's path, so
			// every cached path whose key begins with that root is reloaded.
			RemoveCacheByPattern(Cysania.FileSystem.CategoryController.SystemRootPath);
		}

		public static void DeletePermission(string path, string roleName)
		{
			PermissionInfo _Permission = GetPermission(path, roleName);
			if(_Permission!=null)
			{
				DeletePermission(_Permission);
			}
		}

		public static void DeletePermission(PermissionInfo permission)
		{
			// A permission not found at its path is ignored, with no delete and no eviction.
			if(Exists(permission.Path, permission.RoleName))
			{
				Data.DataProvider.Instance().DeletePermission(permission.PermissionID);
				RemoveCacheByPattern(permission.Path);
			}
		}

		public static void UpdatePermission(PermissionInfo permission)
		{
			bool valid = Exists(permission.Path, permission.RoleName);
			if(valid)
			{
				//检查如果删除该行权限是否有相同的权限值；
				valid = GetPermission(permission.Path, permission.RoleName).PermissionID == permission.PermissionID;
				if(!valid)
				{
					throw new Exception(string.Format("错误提示：不允许更新把角色名称更新为 {0} ，因为在该栏目中已存在该角色的权限值。",permission.RoleName));
				}
			}
			Data.DataProvider.Instance().UpdatePermission(permission);
			RemoveCacheByPattern(permission.Path);
			// The OldPath entries are evicted as well, so a cached collection keyed by that path
			// is reloaded too.
			RemoveCacheByPattern(permission.OldPath);
		}

		public static bool Exists(string path, string roleName)
		{
			if(GetPermission(path, roleName)!=null)
				return true;
			return false;
		}

		internal static void RemoveCacheByPattern(string path)
		{
			// The path is escaped, so it is matched as written. "/news" gives
			// "^GetPermissions-path:/news(\S*\s*)*$", which also matches the key for "/news/sport".
			string pattern = "^" + string.Format(permissionsCacheKey, System.Text.RegularExpressions.Regex.Escape(path)) + "(\\S*\\s*)*$";
			Caching.DataCache.RemoveByPattern(pattern);
		}
	}
}
