/*
 * Keeps one shared instance per class name for type T: CreateInstance creates it by reflection on
 * the first request, stores it, and returns that stored instance on every later call.
 */
using System;

namespace Common.Singleton
{
    public class Convert<T>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        private Convert()
        {
        }

        /// <summary>
        /// 获取指定类的实例
        /// 创建该类实例的时候，会把该对象实例化
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public static T CreateInstance(string className)
        {
            // Locking around both the lookup and the add keeps two threads from creating the same
            // class name twice.
            lock (SingletonCreator.InstanceDictionary)
            {
                if (!SingletonCreator.InstanceDictionary.ContainsKey(className))
                {
                    T obj = (T)Framework.Reflection.CreateObject(className);
                    SingletonCreator.InstanceDictionary.Add(className, obj);
                }
                return SingletonCreator.InstanceDictionary[className];
            }
        }

        /// <summary>
        /// 私有嵌套类 实现逻辑创建
        /// </summary>
        private class SingletonCreator
        {
            #region Variates
            /// <summary>
            /// Because this is static inside a generic type, each T gets its own dictionary, so one
            /// name requested under two different T values gives two instances.
            /// </summary>
            internal static System.Collections.Generic.Dictionary<string, T> InstanceDictionary;
            #endregion
            #region Getter
            static SingletonCreator()
            {
                InstanceDictionary = new System.Collections.Generic.Dictionary<string, T>();
            }
            #endregion
        }
    }
}
