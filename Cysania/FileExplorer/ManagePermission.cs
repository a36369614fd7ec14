/*
 * Holds a permission name together with the roles attached to it; the Roles getter hands back the
 * stored array itself, not a copy.
 */
using System.Web;

namespace Cysania.FileExplorer
{
    public class ManagePermission
    {
        private string permissionName;

        public string PermissionName
        {
            get { return permissionName; }
            set { permissionName = value; }
        }
        private string[] roles;

        public string[] Roles
        {
            get { return roles; }
            set { roles = value; }
        }

    
    }
}
