using System;
using System.Collections.Generic;
using System.Xml;
using System.Configuration;
using Cysania.Caching;

namespace Cysania.FileExplorer
{
    /// <summary>
    /// GetConfiguration casts whatever the "cysania/fileExplorer" section returns.
    /// FileExplorerCollection stays null until LoadValuesFromConfigurationXml runs.
    /// </summary>
    public class FileExplorerConfiguration
    {
        private Dictionary<string, FileManage> fileExplorerCollection = null;

        public static FileExplorerConfiguration GetConfiguration()
        {
            return (FileExplorerConfiguration)ConfigurationManager.GetSection("cysania/fileExplorer");
        }

        public Dictionary<string, FileManage> FileExplorerCollection
        {
            get
            {
                return this.fileExplorerCollection;
            }
        }

        internal void LoadValuesFromConfigurationXml(XmlNode node)
        {
            string cacheName = "Get-File-Explorer-Collection";
            // The parsed result is cached under a fixed key, so later loads reuse it and ignore
            // the node they are given while the entry lasts.
            this.fileExplorerCollection = (Dictionary<string, FileManage>)DataCache.GetItem(cacheName);
            if (this.fileExplorerCollection == null)
            {
                this.fileExplorerCollection = new Dictionary<string, FileManage>();
                foreach (XmlNode xmlNode in node.ChildNodes)
                {
                    // The element name is matched without regard to case, and the break means only
                    // the first "filemanage" element is read.
                    if (xmlNode.Name.ToLower() == "filemanage")
                    {
                        // Permissions read from the section node itself (beside its fileManage
                        // element) act as defaults. A child's own permission with the same name wins
                        // over the default.
                        Dictionary<string, ManagePermission> defaultManagePermissions = this.LoadManagePermission(node);
                        foreach (XmlNode child in xmlNode.ChildNodes)
                        {
                            FileManage fileManage = new FileManage();
                            // A missing attribute throws NullReferenceException. A repeated name
                            // throws ArgumentException from Dictionary.Add.
                            fileManage.Name = child.Attributes["name"].Value;
                            fileManage.FilePath = child.Attributes["filesPath"].Value;
                            fileManage.UploadExtensions = child.Attributes["uploadExtensions"].Value;
                            Dictionary<string, ManagePermission> managePermission = this.LoadManagePermission(child);
                            foreach (string k in defaultManagePermissions.Keys)
                            {
                                if (!managePermission.ContainsKey(k))
                                {
                                    managePermission.Add(k, defaultManagePermissions[k]);
                                }
                            }
                            fileManage.ManagePermissions = managePermission;
                            fileExplorerCollection.Add(fileManage.Name, fileManage);
                        }
                        break;
                    }
                }
                DataCache.Insert(cacheName, this.fileExplorerCollection);
            }
        }

        /// <summary>
        /// Reads the grandchildren of node, except those of a fileManage element, which are file
        /// entries; each needs permissionName and roles. Roles are split on commas without
        /// trimming, so "a, b" gives "a" and " b". A repeated permissionName throws
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, ManagePermission> LoadManagePermission(XmlNode node)
        {
            Dictionary<string, ManagePermission> managePermission = new Dictionary<string, ManagePermission>();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.ToLower() == "filemanage")
                    continue;
                foreach (XmlNode permissionNode in child.ChildNodes)
                {
                    ManagePermission permission = new ManagePermission();
                    permission.PermissionName = permissionNode.Attributes["permissionName"].Value;
                    permission.Roles = permissionNode.Attributes["roles"].Value.Split(',');
                    managePermission.Add(permission.PermissionName, permission);
                }
            }
            return managePermission;
        }
    }
}
