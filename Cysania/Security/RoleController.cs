namespace Cysania.Security
{
    /// <summary>
    /// 系统内置的角色名称．
    /// </summary>
    public static class RoleController
    {
        /// <summary>
        /// 管理员角色，通过所有权限检查．
        /// </summary>
        public static string Administrators
        {
            get { return "Administrators"; }
        }

        /// <summary>
        /// 所有用户（包括匿名用户）的角色．
        /// </summary>
        public static string Everyone
        {
            get { return "Everyone"; }
        }
    }
}
