/*
 * Builds the providers configuration object when the configuration system reads this section: it
 * creates a ProviderConfiguration and lets it parse the section XML.
 */
using System.Xml;
using System.Configuration;
using System.Xml.XPath;
using Cysania.Framework;

namespace Cysania.Framework.Providers
{
	/// <summary>
	/// Cysania3.0 提供的程序提供者配置文件处理类。
	/// 实现了 IConfigurationSectionHandler 接口。
	/// </summary>
    public class ProviderConfigurationHandler: IConfigurationSectionHandler
	{
		#region IConfigurationSectionHandler 成员
        /// <summary>
        /// 分析XML中的providers段，将解析的节点数据填入ProviderConfiguration的Providers属性和DefaultProvider属性中。
        /// </summary>
        /// <param name="parent">父类配置</param>
        /// <param name="configContext">HttpConfigurationContext</param>
        /// <param name="section">配置XML节点</param>
        /// <returns>ProviderConfiguration对象</returns>
		public object Create(object parent, object configContext, XmlNode section)
		{
            ProviderConfiguration providerConfiguration = 
                new ProviderConfiguration();
			// All parsing is left to LoadValuesFromConfigurationXml. Parent and configContext are
			// not used, so no values are inherited from a parent section.
			providerConfiguration.LoadValuesFromConfigurationXml(section);
			return providerConfiguration;
		}
		#endregion
	}
}
