/*
 * Holds one managed file area's name, path, allowed upload extensions and named permissions, and
 * checks both an uploaded file name and the current web user against them. AuthorizationUpload
 * tests a file name against a regex built from UploadExtensions. IsAuthorization looks up a
 * permission's role list and compares it with the current HttpContext user's roles.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;

namespace Cysania.FileExplorer
{
    public class FileManage
    {
        private string name;
        private string filePath;
        private string uploadExtensions;
        /// <summary>
        /// Keyed by permission name; IsAuthorization indexes it directly, so a name with no entry
        /// throws KeyNotFoundException for anyone who is not an administrator.
        /// </summary>
        Dictionary<string, ManagePermission> managePermissions;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public string UploadExtensions
        {
            get { return uploadExtensions; }
            set { uploadExtensions = value; }
        }

        public Dictionary<string, ManagePermission> ManagePermissions
        {
            get { return managePermissions; }
            set { managePermissions = value; }
        }

        public bool AuthorizationUpload(string fileName)
        {
            // UploadExtensions is inserted as a regex alternation such as "jpg|gif", so it must be
            // in that form. The name must end in a dot and one of them; the match ignores case.
            string patten = "^.*\\.(" + UploadExtensions + ")$";

            Regex regex = new Regex(patten,
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

            // With "jpg|gif", "photo.JPG" matches, while "photo.jpg.exe" and "photojpg" do not.
            return regex.IsMatch(fileName);
        }

        public bool IsAuthorization(string permissionName)
        {
            HttpContext context = HttpContext.Current;

            // Administrators pass before the dictionary lookup, so they are allowed even for
            // permission names that have no entry.
            if (context.User.IsInRole(Cysania.Security.RoleController.Administrators))
                return true;

            string[] roles = ManagePermissions[permissionName].Roles;

            // An anonymous user passes only if the permission lists the Everyone role, compared
            // ignoring case; otherwise the checks continue below.
            if (!context.User.Identity.IsAuthenticated)
            {
                for (int i = 0; i < roles.Length; i++)
                {
                    if (roles[i].ToLower() == Cysania.Security.RoleController.Everyone.ToLower())
                        return true;
                }
            }

            // The cast requires the current principal to be a RolePrincipal; any other principal
            // type throws InvalidCastException here.
            RolePrincipal principal = (RolePrincipal)context.User;
            string[] currentUserRoles = principal.GetRoles();

            // Returns true at the first role the user shares with the permission, ignoring case;
            // user roles {"Editors"} against {"editors","Users"} gives true.
            for (int j = 0; j < currentUserRoles.Length; j++)
            {
                string role = currentUserRoles[j];
                for (int k = 0; k < roles.Length; k++)
                {
                    if (role.ToLower() == roles[k].ToLower())
                        return true;
                }
            }

            return false;
        }

    }
}
