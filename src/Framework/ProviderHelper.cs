/*
 * Keeps one instance per provider name in a static dictionary shared by all callers of the same T,
 * creating it with Reflection.CreateProvider on first request.
 */
using System.Collections.Generic;

namespace Common.Framework
{
	public class ProviderHelper<T> where T : ProviderBase
	{
		#region 属性

		/// <summary>
		/// 保存所有使用到数据提供者类
		/// </summary>
		protected static Dictionary<string, T> arrDataProvider = new Dictionary<string, T>();

		#endregion




		/// <summary>
		/// 获得数据提供者类
		/// </summary>
		/// <param name="objValue">对应class</param>
		public static T Instance(string objValue, string sectionGroupName, string sectionName)
		{
			T t;

			// The key is the provider name alone, so the same name under another section returns
			// the first instance made. InitParam runs outside the lock on every call,
			// re-initializing the shared instance with each caller's arguments.
			lock (arrDataProvider)
			{
				if (!arrDataProvider.ContainsKey(objValue))
				{
					arrDataProvider.Add(objValue, (T)Reflection.CreateProvider(sectionGroupName, sectionName, objValue));
				}

				t = arrDataProvider[objValue];
			}
			t.InitParam(objValue, sectionGroupName, sectionName);

			return t;

		}



		/// <summary>
		/// 获得数据提供者类
		/// </summary>
		public static T Instance(string sectionGroupName, string sectionName)
		{
			// Uses the section's defaultProvider attribute as the provider name.
			return Instance(ProviderConfiguration.GetProviderConfiguration(sectionGroupName, sectionName).DefaultProvider, sectionGroupName, sectionName);
		}
	}
}
