/*
 * Turns provider configuration entries and type names into new object instances. CreateProvider
 * reads a configuration section, picks a provider entry either by the given name or by the
 * section's default, and passes that entry's type string to CreateObject, which resolves the type
 * and instantiates it.
 */
using System;
using System.Web;

namespace Common.Framework
{
    /// <summary>
    /// 反射工具类
    /// </summary>
    internal class Reflection
    {
        /// <summary>
        /// 创建数据访问实例
        /// </summary>
        public static object CreateProvider(string sectionGroupName, string sectionName, string selectAttrObj)
        {
            ProviderConfiguration Config = ProviderConfiguration.GetProviderConfiguration(sectionGroupName, sectionName);
            //选择指定实现
            string AssemblyInfo = Config.Providers[selectAttrObj].Type;

            return CreateObject(AssemblyInfo);
        }
        /// <summary>
        /// Same as the overload above, but the provider name comes from the section's
        /// DefaultProvider value instead of a caller argument.
        /// </summary>
        public static object CreateProvider(string sectionGroupName, string sectionName)
        {
            ProviderConfiguration Config = ProviderConfiguration.GetProviderConfiguration(sectionGroupName, sectionName);
            //选择默认的实现
            string AssemblyInfo = Config.Providers[Config.DefaultProvider].Type;

            return CreateObject(AssemblyInfo);
        }

        public static object CreateObject(string typeName)
        {
            // Resolved Type objects are cached in the application-wide HttpRuntime cache, keyed by
            // the type-name string, so later calls with the same name skip the Type.GetType
            // lookup.
            Type type = (Type)(HttpRuntime.Cache[typeName]);
            if (type == null)
            {
                // Passing true makes an unresolvable name throw, so the Insert below is not
                // reached for a failed lookup.
                type = Type.GetType(typeName, true);				
                HttpRuntime.Cache.Insert(typeName, type);
            }
            return Activator.CreateInstance(type);
        }
        public static object CreateObject(string typeName, object[] constructParms)
        {
            Type type = (Type)(HttpRuntime.Cache[typeName]);
            if (type == null)
            {
                type = Type.GetType(typeName, true);
                HttpRuntime.Cache.Insert(typeName, type);
            }
            return Activator.CreateInstance(type, constructParms);
        }
        public static object CreateObject(Type objType)
        {
            return Activator.CreateInstance(objType);
        }
        public static object CreateObject(Type objType, object[] constructParms)
        {
            return Activator.CreateInstance(objType, constructParms);
        }
    }
}
