/*
 * Creates objects from type names, optionally through a provider configuration.
 * CreateObjectByProviderType reads the named provider section, takes its default provider and
 * passes that provider's type name on. The type name is then resolved to a Type, which is cached
 * in DataCache under the type name or a given key. A new instance is made on every call, since
 * only the Type is cached.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Compilation;
using Cysania.Caching;
using Cysania.Framework.Providers;
using Cysania.Framework.Exception;
using Lucene.Net.Store;

namespace Cysania.Framework
{
    /// <summary>
    /// 反射方法类
    /// </summary>
    public static class Reflection
    {
        /// <summary>
        /// 创建对象根据配置的提供程序类型
        /// </summary>
        /// <param name="objectProviderType">配置的提供程序</param>
        /// <returns></returns>
        public static object CreateObjectByProviderType(string objectProviderType)
        {
            ProviderConfiguration config =  ProviderConfiguration.GetProviderConfiguration(objectProviderType);
            Provider p = (Provider)config.Providers[config.DefaultProvider];
            return CreateObject(p.Type);
        }

        /// <summary>
        /// 创建对象
        /// </summary>
        /// <param name="typeName">类型名称</param>
        /// <returns></returns>
        public static object CreateObject(string typeName)
        {
            //默认把类型名作为缓存键使用
            string cacheKey = typeName;
            return CreateObject(typeName, cacheKey, true);
        }
        /// <summary>
        /// 创建对象
        /// </summary>
        /// <param name="typeName">类型名称</param>
        /// <param name="cacheKey">类型在缓存中的键</param>
        /// <param name="useCache">是否使用缓存</param>
        /// <returns></returns>
        public static object CreateObject(string typeName, string cacheKey, bool useCache)
        {
            Type type = null;
            //如果使用缓存则先从缓存中获取类型
            if (useCache)
                type = (Type)DataCache.GetItem(cacheKey);
            //如果类型不存在就初始化类型，并插入到缓存中
            if (type == null)
            {
                // BuildManager.GetType with throwOnError true throws on an unknown type, and any
                // failure is rethrown as an ArgumentException carrying the message.
                try
                {
                    type = BuildManager.GetType(typeName, true);
                    if (useCache)
                    {
                        DataCache.Insert(cacheKey, type);
                    }
                }
                catch (System.Exception err)
                {

                    throw new ArgumentException("错误提示：" + err.Message);
                }
            }
            // Activator.CreateInstance needs a public parameterless constructor on the type.
            return Activator.CreateInstance(type);
        }
    }
}
