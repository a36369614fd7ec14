/*
 * Wraps one process-wide ASP.NET cache in static methods, so callers store, read and drop entries
 * by string key without holding a cache reference. The static constructor picks the cache once,
 * and each other member forwards to it. RemoveByPattern and Clear walk the cache's enumerator and
 * remove keys as they go. PurgeCache calls Clear only when the interval since the last purge has
 * passed, keeping that time in a static field.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.Caching;
using System.Text.RegularExpressions;

namespace Cysania.Caching
{
    public class DataCache
    {
        /// <summary>
        /// Set once in the static constructor and shared by every call; readonly, so it cannot be
        /// replaced later.
        /// </summary>
        private static readonly System.Web.Caching.Cache _cache;

        /// <summary>
        /// 构造函数
        /// </summary>
        private DataCache()
        {
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static DataCache()
        {
            // When the type is first touched during a request, the request's cache is used;
            // outside a request, for example on a background thread, there is no current context
            // and HttpRuntime.Cache is taken instead.
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                _cache = context.Cache;
            }
            else
            {
                _cache = HttpRuntime.Cache;
            }
        }

        /// <summary>
        /// 插入（添加）缓存
        /// </summary>
        /// <param name="cacheKey">键</param>
        /// <param name="objObject">值</param>
        /// <param name="dependencies">依赖文件</param>
        /// <param name="absoluteExpiration">绝对过期时间</param>
        /// <param name="slidingExpiration">滑动过期时间</param>
        /// <param name="priority">优先级</param>
        /// <param name="onRemoveCallback">回调</param>
        public static object Add(string cacheKey, object objObject, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
        {
            // Unlike Insert, Cache.Add leaves an existing entry in place and returns it; it
            // returns null when the key was new.
            return _cache.Add(cacheKey, objObject, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        /// <summary>
        /// 获取
        /// </summary>
        public static IDictionaryEnumerator GetEnumerator()
        {
            return _cache.GetEnumerator();
        }

        /// <summary>
        /// 缓存数量
        /// </summary>
        public static int Count
        {
            get
            {
                return _cache.Count;
            }
        }

        /// <summary>
        /// 获取某个缓存
        /// </summary>
        public static object GetItem(string cacheKey)
        {
            return _cache.Get(cacheKey);
        }

        /// <summary>
        /// 增加缓存
        /// </summary>
        public static void Insert(string cacheKey, object objObject)
        {
            // No dependency and no expiry of either kind, so the entry stays until it is removed
            // or the cache evicts it.
            _cache.Insert(cacheKey, objObject, null);
        }

        /// <summary>
        /// 增加缓存
        /// </summary>
        public static void Insert(string cacheKey, object objObject, CacheDependency objDependency)
        {
            // DateTime.MaxValue and TimeSpan.Zero are the values the cache reads as no absolute
            // and no sliding expiry, so apart from eviction only the dependency can drop the
            // entry.
            _cache.Insert(cacheKey, objObject, objDependency, DateTime.MaxValue, TimeSpan.Zero);
        }

        public static void Insert(string cacheKey, object objObject, CacheDependency objDependency, DateTime absoluteExpiration, TimeSpan slidingExpiration)
        {
            // Cache.Insert throws if both a real absolute time and a nonzero sliding span are
            // given; one of them must be the no-expiry value.
            _cache.Insert(cacheKey, objObject, objDependency, absoluteExpiration, slidingExpiration);
        }

        /// <summary>
        /// 增加缓存
        /// </summary>
        public static void Insert(string cacheKey, object objObject, CacheDependency objDependency, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
        {
            _cache.Insert(cacheKey, objObject, objDependency, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        /// <summary>
        /// 移除指定的缓存对象
        /// </summary>
        public static void Remove(string cacheKey)
        {
            _cache.Remove(cacheKey);
        }

        /// <summary>
        /// 删除匹配的缓存项
        /// </summary>
        /// <param name="patternCacheKey">匹配表达式</param>
        public static void RemoveByPattern(string patternCacheKey)
        {
            IDictionaryEnumerator cacheEnum = GetEnumerator();
            // An invalid expression throws here, before any key is removed; matching ignores case,
            // so a pattern built from "/A/" also clears "/a/" keys.
            System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(patternCacheKey, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
            while (cacheEnum.MoveNext())
            {
                // IsMatch finds a match anywhere in the key unless the pattern is anchored, which
                // is why callers wrap their patterns in ^ and $.
                if (pattern.IsMatch(cacheEnum.Key.ToString()))
                    Remove(cacheEnum.Key.ToString());
            }
        }
        
        public static void Clear()
        {
            // Removes each enumerated key one at a time; any removal callback registered with an
            // entry is invoked as it goes.
            IDictionaryEnumerator cacheEnum = _cache.GetEnumerator();
            while (cacheEnum.MoveNext())
                _cache.Remove(cacheEnum.Key.ToString());
        }

        /// <summary>
        /// Initialised when the type is first used, so the first PurgeCache interval counts from
        /// then, not from the first PurgeCache call.
        /// </summary>
        private static DateTime _lastPurge = DateTime.Now;

        /// <summary>
        /// 清空缓存，距上次清空（或程序启动）满 hours 小时才执行。
        /// </summary>
        /// <param name="hours">清空间隔（小时）</param>
        public static void PurgeCache(int hours)
        {
            // Example: with hours = 6 and the last purge at 08:00, calls before 14:00 return at
            // once and the first call at or after 14:00 clears the cache. Zero or negative hours
            // makes every call clear it.
            if (DateTime.Now < _lastPurge.AddHours(hours)) return;
            // Stamped before Clear, so if Clear throws, the next purge still waits a full
            // interval.
            _lastPurge = DateTime.Now;
            Clear();
        }
    }
}
