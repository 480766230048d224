/*
 * Obtains an EncryptProvider from ProviderHelper using the "dataGroup" group and "encrypt" section
 * names, then fills ClassName from that provider's "classname" attribute.
 */
using System.Xml.Serialization;
using Common.Framework;

namespace Common.DEncrypt
{
    /// <summary>
    /// Provide功能配置的 说明
    /// </summary>
    public class EncryptProvider : ProviderBase
    {
        protected const string sectionGroupName = "dataGroup";
        protected const string sectionName = "encrypt";
        private const string attClassName = "classname";
        /// <summary>
        /// Set only by the Instance methods; it stays null on an object made with the empty
        /// constructor.
        /// </summary>
        public string ClassName;
        public EncryptProvider()
        { }
        /// <summary>
        /// Works like the parameterless overload, but also passes objValue through to
        /// ProviderHelper.
        /// </summary>
        public static EncryptProvider Instance(string objValue)
        {
            EncryptProvider provide = ProviderHelper<EncryptProvider>.Instance(objValue, sectionGroupName, sectionName);
            provide.ClassName = provide.GetAttributeValue(attClassName);
            return provide;
        }
        public static EncryptProvider Instance()
        {
            EncryptProvider provide = ProviderHelper<EncryptProvider>.Instance(sectionGroupName, sectionName);
            provide.ClassName = provide.GetAttributeValue(attClassName);
            return provide;
        }

    }
}
