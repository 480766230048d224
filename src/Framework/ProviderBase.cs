/*
 * Loads a named provider's configuration. InitParam must run first: it stores the provider name
 * and the configuration section, and reads the default provider. GetAttributeValue then looks up
 * that named provider's entry and returns one of its attributes.
 */
using System.Collections.Generic;

namespace Common.Framework
{
    /// <summary>
    /// 提供者基类
    /// </summary>
    public abstract class ProviderBase
    {

        /// <summary>
        /// 要提供类的参数如set_connectionString需要
        /// </summary>
        protected string objValue;

        protected string _DefaultProvider;
        protected string DefaultProvider
        {
            get { return _DefaultProvider; }
        }

        /// <summary>
        /// Static, so one dictionary is shared by every instance of every subclass.
        /// </summary>
        protected static Dictionary<string, ProviderBase> arrDataProvider = new Dictionary<string, ProviderBase>();

        protected ProviderConfiguration _providerConfiguration;
        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="objValue">对象的具体名称</param>
        /// <param name="sectionGroupName">全局配置名称</param>
        /// <param name="sectionName">局测配置名称</param>
        public virtual void InitParam(string objValue, string sectionGroupName, string sectionName)
        {
            this.objValue = objValue;

            _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(sectionGroupName, sectionName);
            _DefaultProvider = _providerConfiguration.DefaultProvider;
        }

        public string GetAttributeValue(string att)
        {
            Provider pv = _providerConfiguration.Providers[objValue];
            return pv.Attributes[att];
        }
    }
}
