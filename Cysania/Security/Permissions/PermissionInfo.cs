using System;

using Cysania.FileSystem;
using Cysania.Custom;


namespace Cysania.Security.Permissions
{
    [Serializable]
    public class PermissionInfo : CustomBase
    {
        private int _PermissionID;
        private string _Path;
        private string _OldPath;
        private string _RoleName;

        /// <summary>
        /// ID
        /// </summary>
        public int PermissionID
        {
            get
            {
                return _PermissionID;
            }
            set
            {
                _PermissionID = value;
            }
        }

        /// <summary>
        /// 权限作用路径
        /// </summary>
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                // The first value set is kept as OldPath, so later changes are compared against
                // the original path. This repeats whenever _Path is still empty.
                if (string.IsNullOrEmpty(_Path))
                    _OldPath = Cysania.FileSystem.Path.CheckRepairPath(value);
                _Path = Cysania.FileSystem.Path.CheckRepairPath(value);
            }
        }

        protected internal string OldPath
        {
            get
            {
                return _OldPath;
            }
        }

        /// <summary>
        /// 用户角色名称
        /// </summary>
        public string RoleName
        {
            get
            {
                return _RoleName;
            }
            set
            {
                _RoleName = value;
            }
        }

        /// <summary>
        /// 权限对象
        /// </summary>
        public override Cysania.Custom.CustomPropertyCollection Properties
        {
            get
            {
                // Read on every access through the controller's cache, so a cached permission sees
                // added permission names.
                return PermissionCustomPermissionController.Instance().GetCustomProperties(_Path);
            }
        }

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="permissionName">权限名称</param>
        public AccessControlEntry AccessCheck(string permissionName)
        {
            // Throws if the property is null or if its text is not the name or number of an
            // AccessControlEntry.
            return (AccessControlEntry)Enum.Parse(typeof(AccessControlEntry), GetPropertyValue(permissionName).ToString());
        }

        /// <summary>
        /// 为指定的权限设置指定用户
        /// </summary>
        /// <param name="permissionName">权限</param>
        /// <param name="access">访问控制范围</param>
        public void SetPermission(string permissionName, AccessControlEntry access)
        {
            base.SetPropertyValue(permissionName, access.ToString());
        }

        public void SetPropertyValue(string permissionName, object access)
        {
            // access must be an AccessControlEntry or a matching boxed integral value, or the cast
            // throws InvalidCastException. The value is stored as its name.
            base.SetPropertyValue(permissionName, ((AccessControlEntry)access).ToString());
        }
    }
}
