/*
 * Manages permission names stored as custom properties under the "permissions" identifier. Each
 * added or updated permission is forced to a string property with a Deny default. Updates and
 * deletes refuse names that match a built-in system permission.
 */
using System;
using System.Text.RegularExpressions;
using Cysania.Custom;

namespace Cysania.Security.Permissions
{
	public class PermissionCustomPermissionController : PropertyControllerBase
	{
		public static PermissionCustomPermissionController Instance()
		{
			// Each call returns a new controller; no instance is shared.
			return new PermissionCustomPermissionController();
		}
		protected internal override string Identifier
		{
			get { return "permissions"; }
		}

		private bool IsBuiltInSystemPermission(string permissionName)
		{
			// The ten built-in names are joined as unanchored regex alternatives with case
			// ignored, so a name that merely contains one of them, in any case, also counts as
			// built-in.
			Regex regex = new Regex(string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}", PermissionController.ReadDocument, PermissionController.ListDocuments, PermissionController.CreateDocument, PermissionController.EditDocument, PermissionController.DeleteDocument, PermissionController.ReadCategory, PermissionController.CreateCategory, PermissionController.EditCategory, PermissionController.DeleteCategory, PermissionController.ManageDocuments), RegexOptions.IgnoreCase);
			return regex.IsMatch(permissionName);
		}

		public void AddPermissionName(string permissionName, string path)
		{
			CustomProperty property = new CustomProperty();
			property.Name = permissionName;
			property.PropertyType = typeof(string);
			property.Path = path;
			property.SerializeAs = CustomSerializeAs.String;
			// With a Deny default, a new permission is not granted until a value is set.
			property.DefaultValue = AccessControlEntry.Deny.ToString();

			// This calls the base method directly, skipping the override, but sets the same type,
			// serialization and default first.
			base.AddCustomProperty(property);
		}


		public override void AddCustomProperty(CustomProperty property)
		{
			property.PropertyType = typeof(string);
			property.SerializeAs = CustomSerializeAs.String;
			property.DefaultValue = AccessControlEntry.Deny.ToString();

			base.AddCustomProperty(property);
		}

		public override void UpdateCustomProperty(CustomProperty property)
		{
			if (IsBuiltInSystemPermission(property.Name))
			{
				// An update may not take a built-in name, while neither add path makes this check.
				throw new Exception(string.Format("错误提示：您更新的权限名{0}与系统权限名重名；", property.Name));
			}

			property.PropertyType = typeof(string);
			property.SerializeAs = CustomSerializeAs.String;
			property.DefaultValue = AccessControlEntry.Deny.ToString();

			base.UpdateCustomProperty(property);
		}

		public void DeletePermissionName(string path, string permissionName)
		{
			if (IsBuiltInSystemPermission(permissionName))
			{
				throw new Exception(string.Format("错误提示：不允许删除{0}，因为{0}是系统权限名；", permissionName));
			}
			// The same built-in check as the override runs here, followed by the base delete.
			base.DeleteCustomProperty(path, permissionName);
		}

		public override void DeleteCustomProperty(string path, string permissionName)
		{
			if (IsBuiltInSystemPermission(permissionName))
			{
				throw new Exception(string.Format("错误提示：不允许删除{0}，因为{0}是系统权限名；", permissionName));
			}

			base.DeleteCustomProperty(path, permissionName);
		}

		public override void DeleteCustomProperty(CustomProperty property)
		{
			if (IsBuiltInSystemPermission(property.Name))
			{
				throw new Exception(string.Format("错误提示：不允许删除{0}，因为{0}是系统权限名；", property.Name));
			}

			base.DeleteCustomProperty(property);
		}
	}
}
