/*
 * Caches an entity in the ASP.NET cache under cacheName. On a hit, the cached object is cast to T,
 * Reset is called on it and it is returned; on a miss, fun is called and its result is stored for
 * a fixed number of seconds.
 */
using System;
using System.Web;

namespace Common.Entity
{
    /// <summary>
    /// 实体缓存帮助器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataEntityHelp<T>
        where T : BaseDataEntity
    {
        public delegate T delegateHandler();
        public static T GetData(string cacheName, int seconds, delegateHandler fun)
        {
            // Requires a current HTTP request, since HttpContext.Current is null outside one.
            if (HttpContext.Current.Cache[cacheName] != null)
            {
                T ret = (T)HttpContext.Current.Cache[cacheName];
                ret.Reset();
                return ret;
            }
            T data = fun();
            // Expiry is absolute: with seconds = 60, the entry is dropped 60 seconds after it is
            // stored, however often it is read. If another request stored the same key first,
            // Cache.Add keeps the existing entry.
            HttpContext.Current.Cache.Add(cacheName, data, null, DateTime.Now.AddSeconds(seconds), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
            return data;
        }
    }

}
