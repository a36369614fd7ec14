/*
 * Reads the URL rewrite rules from the configuration section "cysania/UrlMappings" and exposes
 * them as an array. GetUrlRewriteConfig asks ConfigurationManager for the section, which calls
 * Create; Create builds a new instance and fills it through LoadValuesFromConfigurationXml. The
 * parsed rule list is kept in the shared data cache under a fixed key. Once it is cached, each new
 * instance copies the cached rules instead of reading the XML node it was given.
 */
using System;
using System.Xml;
using System.Configuration;
using System.Collections.Generic;
using Cysania.Caching;

namespace Cysania.Framework.UrlRewrite
{
    /// <summary>
    ///UrlRewriteConfig 的摘要说明
    /// </summary>
    public class UrlRewriteConfig : IConfigurationSectionHandler
    {
        // Hold urls
        private UrlInfo[] _Urls;
        // 获取应用程序的 UrlMap 配置信息。
        public static UrlRewriteConfig GetUrlRewriteConfig()
        {
            // The cast works only if section "cysania/UrlMappings" is registered with this
            // handler. ConfigurationManager then calls Create.
            return (UrlRewriteConfig)ConfigurationManager.GetSection("cysania/UrlMappings");
        }
        // Implement IConfigurationSectionHandler.Create
        public object Create(Object parent, Object configContext, XmlNode section)
        {
            UrlRewriteConfig config = new UrlRewriteConfig();
            config.LoadValuesFromConfigurationXml(section);
            return config;
        }
        // Make Urls array available.
        public UrlInfo[] Urls
        {
            get
            {
                return _Urls;
            }
        }
        // 加载配置节点内容。
        internal void LoadValuesFromConfigurationXml(XmlNode node)
        {
            List<UrlInfo> values = null;
            string key = "Get-Url-Rewrite-Urls";
            // While this key is cached the node argument is not read, so changed rules appear only
            // after the cache entry is gone.
            values = (List<UrlInfo>)DataCache.GetItem(key);
            if (values == null)
            {
                values = new List<UrlInfo>();// 存储所有路由规则的列表。
                // Loop through the UrlInfo elements
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    // Get the current XmlNode
                    XmlNode currentNode = node.ChildNodes[i];
                    // Check for the Comment node type
                    if (currentNode.NodeType != XmlNodeType.Comment)
                    {
                        // 路由规则对象
                        UrlInfo urlInfo = new UrlInfo();
                        XmlAttribute xmlAtt;
                        #region 处理 urlInfo 对象,存储路由规则的各个属性值。
                        xmlAtt = currentNode.Attributes["match"];// 重写查找规则
                        // A missing or empty attribute leaves the UrlInfo's own default for that
                        // value.
                        if (xmlAtt != null && !String.IsNullOrEmpty(xmlAtt.Value))
                        {
                            urlInfo.Match = xmlAtt.Value;
                        }
                        xmlAtt = currentNode.Attributes["replace"];// 重写显示规则
                        if (xmlAtt != null && !String.IsNullOrEmpty(xmlAtt.Value))
                        {
                            urlInfo.Replace = xmlAtt.Value;
                        }
                        xmlAtt = currentNode.Attributes["enabledToStatic"];// 启用重写查找规则映射物理路径的静态化，缓存生效
                        if (xmlAtt != null && !String.IsNullOrEmpty(xmlAtt.Value))
                        {
                            // Boolean.Parse accepts only "true" or "false" in any letter case and
                            // throws FormatException otherwise. Int32.Parse below throws likewise
                            // for non-numeric minutes. Either failure stops loading before the
                            // list is cached.
                            urlInfo.EnabledToStatic = Boolean.Parse(xmlAtt.Value);
                        }
                        xmlAtt = currentNode.Attributes["minutes"];// 缓存时间
                        if (xmlAtt != null && !String.IsNullOrEmpty(xmlAtt.Value))
                        {
                            urlInfo.Minutes = Int32.Parse(xmlAtt.Value);
                        }
                        #endregion
                        values.Add(urlInfo);
                    }
                }
                DataCache.Insert(key, values);
            }
            // Each instance gets its own array, but the UrlInfo objects in it are the ones held in
            // the cached list.
            this._Urls = new UrlInfo[values.Count];
            values.CopyTo(this._Urls);
        }
    }
}
