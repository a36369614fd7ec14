/*
 * Holds one provider configuration section: the name of the default provider and a table of
 * Provider objects keyed by name. GetProviderConfiguration returns what the configuration system
 * built for the section "cysania/" + type. LoadValuesFromConfigurationXml fills both fields from a
 * section node.
 */
using System.Collections;
using System.Configuration;
using System.Xml;

namespace Cysania.Framework.Providers
{
    /// <summary>
    /// 程序提供者配置：cysania/{类型} 配置段中的默认提供者和各 providers/add 项。
    /// </summary>
    public class ProviderConfiguration
    {
        private string _defaultProvider;
        private Hashtable _providers = new Hashtable();

        /// <summary>
        /// 读取配置段 "cysania/" + type（如 data、documentData、categoryData）。
        /// </summary>
        public static ProviderConfiguration GetProviderConfiguration(string type)
        {
            // Null when the section is missing; the cast throws if the section handler returns
            // another type.
            return (ProviderConfiguration)ConfigurationManager.GetSection("cysania/" + type);
        }

        /// <summary>
        /// 默认提供者的名称。
        /// </summary>
        public string DefaultProvider
        {
            get { return _defaultProvider; }
        }

        /// <summary>
        /// 按名称存放的提供者（Provider）。
        /// </summary>
        public Hashtable Providers
        {
            get { return _providers; }
        }

        /// <summary>
        /// 读取 defaultProvider 属性和 providers 下的各 add 节点。
        /// </summary>
        internal void LoadValuesFromConfigurationXml(XmlNode node)
        {
            // A missing defaultProvider attribute throws NullReferenceException here.
            _defaultProvider = node.Attributes["defaultProvider"].Value;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "providers") continue;
                foreach (XmlNode provider in child.ChildNodes)
                {
                    // Hashtable.Add throws on a repeated name, so two add entries with the same
                    // name stop loading. Other child names are ignored.
                    if (provider.Name == "add")
                        _providers.Add(provider.Attributes["name"].Value, new Provider(provider.Attributes));
                }
            }
        }
    }
}
