/*
 * Implements a Redis cache provider in which each operation checks its arguments and then calls
 * the static CSRedisCoreHelper, so all instances share that helper's state and differ only in
 * ProviderName. Most operations come in synchronous and asynchronous forms and take a dbNum that
 * selects the Redis database, defaulting to 0. Several methods chain helper calls in a fixed
 * order: Refresh deletes and then writes, SetAll and HMSet write and then set timeouts, and
 * DeleteKeyPattern lists the matching keys and then deletes them. The lock section builds a SETNX
 * lock that is released through ReleaseLockScript with a token made for each call, and also wraps
 * CSRedisCore's own lock in a JyDistributedLock.
 */
using BelteLin.Caching.Abstractions;
using BelteLin.Caching.Internal;
using CSRedis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelteLin.Caching.CSRedisCore
{
    /// <summary>
    /// CSRedis缓存驱动
    /// </summary>
    public class CSRedisCoreCachingProvider : IRedisCachingProvider
    {
        /// <summary>
        /// 释放锁的脚本：锁仍属于本次调用时才删除
        /// </summary>
        private const string ReleaseLockScript = "if redis.call('get', KEYS[1]) == ARGV[1] then return redis.call('del', KEYS[1]) end return 0";

        /// <summary>
        /// 驱动名称
        /// </summary>
        public string ProviderName { get; }

        /// <summary>
        /// 初始化CSRedis驱动
        /// </summary>
        /// <param name="name">驱动名称</param>
        public CSRedisCoreCachingProvider(string name)
        {
            // The name is the only state an instance keeps. None of the cache operations read it,
            // because they all go through the static helper.
            ProviderName = name;
        }

        /// <summary>  
        /// 判断某个数据是否已经被缓存  
        /// </summary>  
        /// <param name="key">缓存Key</param>  
        public bool Exists(string key, int dbNum = 0)
        {
            // A blank key such as "  " is rejected before any server call. Get, Incr, Expire and
            // the hash methods use the same whitespace check.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return CSRedisCoreHelper.Exists(key, dbNum);
        }

        /// <summary>  
        /// 判断某个数据是否已经被缓存  
        /// </summary>  
        /// <param name="key">缓存Key</param>  
        public async Task<bool> ExistsAsync(string key, int dbNum = 0)
        {
            // The check runs inside an async method, so a bad key faults the returned Task instead
            // of throwing at the call site.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.ExistsAsync(key, dbNum);
        }

        /// <summary>
        /// 获取单个key的值
        /// </summary>
        public T Get<T>(string key, int dbNum = 0)
        {
            // Only the key is guarded here; turning the stored value into T is left to the helper.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return CSRedisCoreHelper.Get<T>(key, dbNum);
        }

        /// <summary>
        /// 异步获取单个key的值
        /// </summary>
        public async Task<T> GetAsync<T>(string key, int dbNum = 0)
        {
            // Unlike Get<T>, only a null key is rejected here, so an empty or whitespace key is
            // passed on to the helper.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.GetAsync<T>(key, dbNum);
        }

        /// <summary>
        /// 获取单个key的值
        /// </summary>
        public string Get(string key, int dbNum = 0)
        {
            // The string overload returns the helper's string result as it is, with no conversion
            // to another type.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return CSRedisCoreHelper.Get(key, dbNum);
        }

        /// <summary>
        /// 异步获取单个key的值
        /// </summary>
        public async Task<string> GetAsync(string key, int dbNum = 0)
        {
            // As in GetAsync<T>, this check covers null only.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.GetAsync(key, dbNum);
        }

        /// <summary>  
        /// 批量获取缓存  
        /// </summary>  
        /// <typeparam name="T">缓存Value</typeparam>  
        /// <param name="keys">缓存Key集合</param>  
        public IDictionary<string, T> GetAll<T>(IEnumerable<string> keys, int dbNum = 0)
        {
            // A null sequence is rejected, but null entries inside it are not filtered out as they
            // are in DelAll.
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // The keys are materialised once, so the MGet request and the loop below use the same
            // order, and values[i] belongs to arrKeys[i] by position.
            var arrKeys = keys.ToArray();
            var values = CSRedisCoreHelper.MGet<T>(dbNum, arrKeys);
            var result = new Dictionary<string, T>();
            // Every requested key gets an entry, whether or not it was found. Example: keys
            // ["a","b"] with only "a" stored gives {a: its value, b: default(T)}. A key that
            // appears twice in the input makes Dictionary.Add throw ArgumentException.
            for (var i = 0; i < arrKeys.Length; i++)
            {
                if (values[i] != null)
                {
                    result.Add(arrKeys[i], values[i]);
                }
                else
                {
                    result.Add(arrKeys[i], default);
                }
            }
            return result;
        }

        /// <summary>  
        /// 异步批量获取缓存  
        /// </summary>  
        /// <typeparam name="T">缓存Value</typeparam>  
        /// <param name="keys">缓存Key集合</param>  
        public async Task<IDictionary<string, T>> GetAllAsync<T>(IEnumerable<string> keys, int dbNum = 0)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // The keys are copied to an array so the awaited MGetAsync result can be paired with
            // them by index.
            var keyArray = keys.ToArray();
            var values = await CSRedisCoreHelper.MGetAsync<T>(dbNum, keyArray);
            var result = new Dictionary<string, T>();
            // The pairing is the same as in GetAll: one entry per requested key, and null values
            // are stored as default(T).
            for (var i = 0; i < keyArray.Length; i++)
            {
                if (values[i] != null)
                {
                    result.Add(keyArray[i], values[i]);
                }
                else
                {
                    result.Add(keyArray[i], default);
                }
            }
            return result;
        }

        /// <summary>
        /// 刷新单个key的值
        /// </summary>
        public void Refresh<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null)
        {
            // Only null is rejected here. Del and Set each check the key again before calling the
            // helper.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The delete runs first, so in the gap before the write the key is absent and a
            // concurrent reader can see a miss.
            Del(key, dbNum);
            // Set takes expiration before dbNum, the reverse of this method's parameter order, so
            // the arguments are passed in Set's order.
            Set(key, value, expiration, dbNum);
        }

        /// <summary>
        /// 刷新单个key的值
        /// </summary>
        public async Task RefreshAsync<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // DelAsync is awaited before SetAsync starts. Running both at once could let the
            // delete reach the server after the write and remove the new value.
            await DelAsync(key, dbNum);
            await SetAsync(key, value, expiration, dbNum);
        }

        /// <summary>  
        /// 删除单个key  
        /// </summary>  
        /// <param name="key">缓存Key</param>  
        public long Del(string key, int dbNum = 0)
        {
            // The result is the helper's count of removed keys, which is 0 when the key did not
            // exist.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The delete helper takes dbNum first and the key or keys last, unlike the single-key
            // helpers that take dbNum last.
            return CSRedisCoreHelper.Del(dbNum, key);
        }

        /// <summary>  
        /// 删除单个key  
        /// </summary>  
        /// <param name="key">缓存Key</param>  
        public async Task<long> DelAsync(string key, int dbNum = 0)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Same contract as Del, with the helper call awaited.
            return await CSRedisCoreHelper.DelAsync(dbNum, key);
        }


        /// <summary>  
        /// 批量删除缓存  
        /// </summary>  
        /// <param name="keys">缓存Key集合</param>  
        public long DelAll(IEnumerable<string> keys, int dbNum = 0)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // Null and empty names are dropped, but whitespace-only names are kept. Example: ["a",
            // "", null, "b"] deletes only a and b.
            var arrKeys = keys.Where(k => !string.IsNullOrEmpty(k)).ToArray();
            // If every name was filtered out, no command is sent and 0 is returned as the count of
            // removed keys.
            if (arrKeys.Length != 0)
            {
                return CSRedisCoreHelper.Del(dbNum, arrKeys);
            }
            return 0;
        }

        /// <summary>  
        /// 批量删除缓存  
        /// </summary>  
        /// <param name="keys">缓存Key集合</param>  
        public async Task<long> DelAllAsync(IEnumerable<string> keys, int dbNum = 0)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // Same filtering as DelAll. An input made only of empty or null names returns 0
            // without touching the server.
            var arrKeys = keys.Where(k => !string.IsNullOrEmpty(k)).ToArray();
            if (arrKeys.Length != 0)
            {
                return await CSRedisCoreHelper.DelAsync(dbNum, arrKeys);
            }
            return 0;
        }

        /// <summary>  
        /// 设置单个key的值
        /// </summary>  
        /// <param name="key">缓存Key</param>  
        /// <param name="value">缓存Value</param>  
        /// <param name="dbNum">数据库</param>  
        public void Set<T>(string key, T value, TimeSpan? expiration = null, int dbNum = 0)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // A null expiration selects the helper overload that takes an integer and passes -1,
            // instead of the TimeSpan overload below.
            if (expiration == null)
            {
                CSRedisCoreHelper.Set(key, value, -1, null, dbNum);
                // The early return keeps the TimeSpan call below from also running.
                return;
            }
            CSRedisCoreHelper.Set(key, value, expiration.Value, null, dbNum);
        }

        /// <summary>
        /// 异步设置单个key的值
        /// </summary>
        public async Task SetAsync<T>(string key, T value, TimeSpan? expiration = null, int dbNum = 0)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The choice between the two helper overloads matches Set<T>. It is written as if/else
            // because each branch awaits its own call.
            if (expiration == null)
            {
                await CSRedisCoreHelper.SetAsync(key, value, -1, null, dbNum);
            }
            else
            {
                await CSRedisCoreHelper.SetAsync(key, value, expiration.Value, null, dbNum);
            }
        }

        /// <summary>
        /// 设置单个key的值
        /// </summary>
        public void Set(string key, string value, TimeSpan? expiration = null, int dbNum = 0)
        {
            // C# picks this non-generic overload over Set<T> when value is statically a string.
            // The expiration rule is the same as in Set<T>.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (expiration == null)
            {
                CSRedisCoreHelper.Set(key, value, -1, null, dbNum);
                return;
            }
            CSRedisCoreHelper.Set(key, value, expiration.Value, null, dbNum);
        }

        /// <summary>
        /// 异步设置单个key的值
        /// </summary>
        public async Task SetAsync(string key, string value, TimeSpan? expiration = null, int dbNum = 0)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // As in the generic SetAsync, -1 is used when no expiration is given and the TimeSpan
            // overload is used otherwise.
            if (expiration == null)
            {
                await CSRedisCoreHelper.SetAsync(key, value, -1, null, dbNum);
            }
            else
            {
                await CSRedisCoreHelper.SetAsync(key, value, expiration.Value, null, dbNum);
            }
        }

        /// <summary>  
        /// 批量设置缓存  
        /// </summary>   
        /// <param name="values">缓存Key和Value</param>  
        /// <param name="dbNum">数据库</param>  
        public void SetAll<T>(IDictionary<string, T> values, TimeSpan? expiration = null, int dbNum = 0)
        {
            // Only the dictionary reference is checked. The keys inside it are handed to MSet as
            // they are.
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }
            // MSet takes no expiry, so the expiration is set on each key after the write.
            CSRedisCoreHelper.MSet(dbNum, values);
            // Each key costs one more Expire call, so three keys with an expiration make four
            // helper calls. Until the loop reaches a key, that key exists without a timeout.
            if (expiration.HasValue)
            {
                foreach (var key in values.Keys)
                {
                    CSRedisCoreHelper.Expire(key, expiration.Value, dbNum);
                }
            }
        }

        /// <summary>  
        /// 异步批量设置缓存  
        /// </summary>   
        /// <param name="values">缓存Key和Value</param>  
        public async Task SetAllAsync<T>(IDictionary<string, T> values, TimeSpan? expiration = null, int dbNum = 0)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }
            // The expirations are awaited one after another once MSetAsync has finished, so n keys
            // take n sequential round trips after the write.
            await CSRedisCoreHelper.MSetAsync(dbNum, values);
            if (expiration.HasValue)
            {
                foreach (var key in values.Keys)
                {
                    await CSRedisCoreHelper.ExpireAsync(key, expiration.Value, dbNum);
                }
            }
        }

        /// <summary>
        /// key不存在时设置单个key的值
        /// </summary>
        public bool TrySet<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null)
        {
            // The result is true only when this call created the key; an existing value is left
            // untouched.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // SetNx returns false when the key already exists. With an expiration, SET NX sets the
            // timeout in the same command.
            if (expiration.HasValue)
            {
                return CSRedisCoreHelper.Set(key, value, expiration.Value, RedisExistence.Nx, dbNum);
            }
            return CSRedisCoreHelper.SetNx(key, value, dbNum);
        }

        /// <summary>
        /// key不存在时设置单个key的值
        /// </summary>
        public async Task<bool> TrySetAsync<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // With an expiration, SetAsync with RedisExistence.Nx writes the value and the timeout
            // together. Without one, SetNxAsync creates the key with no timeout.
            if (expiration.HasValue)
            {
                return await CSRedisCoreHelper.SetAsync(key, value, expiration.Value, RedisExistence.Nx, dbNum);
            }
            return await CSRedisCoreHelper.SetNxAsync(key, value, dbNum);
        }

        #region Redis Key
        /// <summary>
        /// 返回与pattern模式匹配的所有key
        /// </summary>
        /// <param name="pattern">匹配模式</param>
        /// <param name="dbNum">数据库默认为db0:0 test db15:15</param>
        public string[] GetKeys(string pattern, int dbNum = 0)
        {
            // The pattern is passed to the helper's Keys. In Redis glob syntax, "user:*" matches
            // both "user:1" and "user:abc".
            if (pattern == null)
            {
                throw new ArgumentNullException(nameof(pattern));
            }
            return CSRedisCoreHelper.Keys(pattern, dbNum);
        }


        /// <summary>
        /// 异步返回与pattern模式匹配的所有key
        /// </summary>
        /// <param name="pattern">匹配模式</param>
        /// <param name="dbNum">数据库默认为db0:0 test db15:15</param>
        public async Task<string[]> GetKeysAsync(string pattern, int dbNum = 0)
        {
            // Same null check as GetKeys, with the helper call awaited.
            if (pattern == null)
            {
                throw new ArgumentNullException(nameof(pattern));
            }
            return await CSRedisCoreHelper.KeysAsync(pattern, dbNum);
        }

        /// <summary>
        /// 返回与pattern模式匹配的所有key后删除
        /// </summary>
        /// <param name="pattern">匹配模式</param>
        /// <param name="dbNum">数据库默认为db0:0 test db15:15</param>
        public long DeleteKeyPattern(string pattern, int dbNum = 0)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException(nameof(pattern));
            }
            // Listing and deleting are two separate calls. Keys created in between are not
            // deleted, and keys that vanish in between are left out of the returned count.
            var keys = CSRedisCoreHelper.Keys(pattern, dbNum);
            return CSRedisCoreHelper.Del(dbNum, keys);
        }

        /// <summary>
        /// 异步返回与pattern模式匹配的所有key后删除
        /// </summary>
        /// <param name="pattern">匹配模式</param>
        /// <param name="dbNum">数据库默认为db0:0 test db15:15</param>
        public async Task<long> DeleteKeyPatternAsync(string pattern, int dbNum = 0)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException(nameof(pattern));
            }
            // The same list-then-delete sequence as DeleteKeyPattern, with each step awaited
            // before the next.
            var keys = await CSRedisCoreHelper.KeysAsync(pattern, dbNum);
            return await CSRedisCoreHelper.DelAsync(dbNum, keys);
        }

        #endregion

        #region 其他
        /// <summary>
        /// 增长
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="incrVal">增量</param>
        /// <param name="dbNum">数据库</param>
        public long Incr(string key, long incrVal = 1, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // A zero step is refused with ArgumentNullException. Negative steps pass through, so
            // Incr(key, -2) lowers the value by 2.
            if (incrVal == 0)
            {
                throw new ArgumentNullException(nameof(incrVal));
            }
            // IncrBy returns the value after the change. A stored 5 becomes 6 with the default
            // step, and in Redis a missing key counts as 0 first.
            return CSRedisCoreHelper.IncrBy(key, incrVal, dbNum);
        }

        /// <summary>
        /// 异步增长
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="incrVal">增量</param>
        /// <param name="dbNum">数据库</param>
        public async Task<long> IncrByAsync(string key, long incrVal = 1, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Same zero-step rule as Incr. A rejected call faults the returned Task because the
            // method is async.
            if (incrVal == 0)
            {
                throw new ArgumentNullException(nameof(incrVal));
            }
            return await CSRedisCoreHelper.IncrByAsync(key, incrVal, dbNum);
        }

        /// <summary>
        /// 递减
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="incrVal">递减指数</param>
        /// <param name="dbNum">数据库</param>
        public long Decr(string key, long incrVal = 1, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The step must be non-zero here too; its sign is flipped below.
            if (incrVal == 0)
            {
                throw new ArgumentNullException(nameof(incrVal));
            }
            // Decrementing reuses IncrBy with the negated step: Decr(key, 3) sends IncrBy(key,
            // -3), so 10 becomes 7. In C#'s default unchecked context, negating long.MinValue
            // gives long.MinValue.
            return CSRedisCoreHelper.IncrBy(key, -incrVal, dbNum);
        }

        /// <summary>
        /// 异步递减
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="incrVal">递减指数</param>
        /// <param name="dbNum">数据库</param>
        public Task<long> DecrByAsync(string key, long incrVal = 1, int dbNum = 0)
        {
            // This method is not async, so a bad key or a zero step throws directly at the call
            // instead of faulting a Task, unlike IncrByAsync.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (incrVal == 0)
            {
                throw new ArgumentNullException(nameof(incrVal));
            }
            // The helper's task is returned without an await, so its result or exception reaches
            // the caller unchanged.
            return CSRedisCoreHelper.IncrByAsync(key, -incrVal, dbNum);
        }

        #endregion

        #region Expire

        /// <summary>
        /// 过期
        /// </summary>
        public void Expire(string key, TimeSpan timeout, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // This overload sets a timeout relative to now. The mode-based overload below mostly
            // sets an absolute deadline through ExpireAt.
            CSRedisCoreHelper.Expire(key, timeout, dbNum);
        }

        /// <summary>
        /// 异步过期
        /// </summary>
        public async Task ExpireAsync(string key, TimeSpan timeout, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Same relative timeout as Expire, awaited.
            await CSRedisCoreHelper.ExpireAsync(key, timeout, dbNum);
        }

        /// <summary>
        /// 过期
        /// </summary>
        public void Expire(string key, ExpirationMode mode, TimeSpan timeout, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Absolute and Sliding compute the same deadline here: local DateTime.Now plus
            // timeout. Example: a 90 s timeout at 10:00:00 gives 10:01:30.
            switch (mode)
            {
                case ExpirationMode.Absolute:
                    // AddSeconds takes TotalSeconds, so fractions carry through: a 1.5 s timeout
                    // adds 1.5 seconds to the local clock.
                    CSRedisCoreHelper.ExpireAt(key, DateTime.Now.AddSeconds(timeout.TotalSeconds), dbNum);
                    break;
                case ExpirationMode.Sliding:
                    CSRedisCoreHelper.ExpireAt(key, DateTime.Now.AddSeconds(timeout.TotalSeconds), dbNum);
                    break;
                // ForEver ignores timeout and sets the deadline 365 days ahead of the local clock.
                case ExpirationMode.ForEver:
                    CSRedisCoreHelper.ExpireAt(key, DateTime.Now.AddDays(365), dbNum);
                    break;
                // Normal is the only mode that uses the relative Expire. A mode value not listed
                // matches no case, and the switch does nothing.
                case ExpirationMode.Normal:
                    CSRedisCoreHelper.Expire(key, timeout, dbNum);
                    break;
            }
        }

        /// <summary>
        /// 异步过期
        /// </summary>
        public async Task ExpireAsync(string key, ExpirationMode mode, TimeSpan timeout, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The mapping from mode to helper call is the same as in the synchronous Expire, with
            // each call awaited.
            switch (mode)
            {
                case ExpirationMode.Absolute:
                    await CSRedisCoreHelper.ExpireAtAsync(key, DateTime.Now.AddSeconds(timeout.TotalSeconds), dbNum);
                    break;
                case ExpirationMode.Sliding:
                    await CSRedisCoreHelper.ExpireAtAsync(key, DateTime.Now.AddSeconds(timeout.TotalSeconds), dbNum);
                    break;
                case ExpirationMode.ForEver:
                    await CSRedisCoreHelper.ExpireAtAsync(key, DateTime.Now.AddDays(365), dbNum);
                    break;
                case ExpirationMode.Normal:
                    await CSRedisCoreHelper.ExpireAsync(key, timeout, dbNum);
                    break;
            }
        }

        #endregion

        #region Hash
        /// <summary>
        /// 哈希集删除
        /// </summary>
        public long HDel(string key, IList<string> fields = null, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // A null or empty field list is not rejected. It reaches the helper as an empty array,
            // with no field names at all.
            if (fields != null && fields.Any())
            {
                return CSRedisCoreHelper.HDel(key, dbNum, fields.ToArray());
            }
            else
            {
                return CSRedisCoreHelper.HDel(key, dbNum, Array.Empty<string>());
            }
        }

        /// <summary>
        /// 异步哈希集删除
        /// </summary>
        public async Task<long> HDelAsync(string key, IList<string> fields = null, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Same branching as HDel. ToArray copies the list so the helper gets its own array.
            if (fields != null && fields.Any())
            {
                return await CSRedisCoreHelper.HDelAsync(key, dbNum, fields.ToArray());
            }
            else
            {
                return await CSRedisCoreHelper.HDelAsync(key, dbNum, Array.Empty<string>());
            }
        }

        /// <summary>
        /// 判断某个数据是否已经被缓存
        /// </summary>
        public bool HExists(string key, string field, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Both the key and the field must be non-blank, unlike the whole-hash reads HGetAll
            // and HKeys, which check only the key.
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            return CSRedisCoreHelper.HExists(key, field, dbNum);
        }

        /// <summary>
        /// 异步判断某个数据是否已经被缓存
        /// </summary>
        public async Task<bool> HExistsAsync(string key, string field, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            return await CSRedisCoreHelper.HExistsAsync(key, field, dbNum);
        }


        /// <summary>
        /// 哈希值
        /// </summary>
        public string HGet(string key, string field, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            // The field's value comes back as the helper's string, with no conversion.
            return CSRedisCoreHelper.HGet(key, field, dbNum);
        }

        /// <summary>
        /// 异步哈希值
        /// </summary>
        public async Task<string> HGetAsync(string key, string field, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            return await CSRedisCoreHelper.HGetAsync(key, field, dbNum);
        }

        /// <summary>
        /// 获取指定key的所有Hash字段和值
        /// </summary>
        public Dictionary<string, string> HGetAll(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The helper's result is copied into a new Dictionary of the declared type. The
            // ContainsKey test keeps a repeated field name from making Add throw.
            var result = new Dictionary<string, string>();
            var hashGetAll = CSRedisCoreHelper.HGetAll(key, dbNum);
            foreach (var item in hashGetAll)
            {
                if (!result.ContainsKey(item.Key))
                {
                    result.Add(item.Key, item.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// 异步获取指定key的所有Hash字段和值
        /// </summary>
        public async Task<Dictionary<string, string>> HGetAllAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Same copy as HGetAll. Where a field name repeats, the first occurrence wins.
            var dict = new Dictionary<string, string>();
            var hashGetAll = await CSRedisCoreHelper.HGetAllAsync(key, dbNum);
            foreach (var item in hashGetAll)
            {
                if (!dict.ContainsKey(item.Key))
                {
                    dict.Add(item.Key, item.Value);
                }
            }
            return dict;
        }

        /// <summary>
        /// 递增
        /// </summary>
        public long HIncrBy(string key, string field, long val = 1, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            // val may be negative, and unlike Incr, zero is not rejected here. The helper returns
            // the field's value after the change.
            return CSRedisCoreHelper.HIncrBy(key, field, val, dbNum);
        }

        /// <summary>
        /// 异步递增
        /// </summary>
        public async Task<long> HIncrByAsync(string key, string field, long val = 1, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            // Same checks as HIncrBy; a blank field faults the returned Task.
            return await CSRedisCoreHelper.HIncrByAsync(key, field, val, dbNum);
        }


        /// <summary>
        /// 获取哈希集的所有字段
        /// </summary>
        public List<string> HKeys(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // ToList copies the helper's array into the List<string> this method declares.
            return CSRedisCoreHelper.HKeys(key, dbNum).ToList();
        }

        /// <summary>
        /// 异步获取哈希集的所有字段
        /// </summary>
        public async Task<List<string>> HKeysAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The parentheses make ToList apply to the awaited array, not to the Task.
            return (await CSRedisCoreHelper.HKeysAsync(key, dbNum)).ToList();
        }

        /// <summary>
        /// 获取哈希集的字段数量
        /// </summary>
        public long HLen(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // In Redis, HLEN counts the fields in the hash and gives 0 for a key that does not
            // exist.
            return CSRedisCoreHelper.HLen(key, dbNum);
        }

        /// <summary>
        /// 异步获取哈希集的字段数量
        /// </summary>
        public async Task<long> HLenAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.HLenAsync(key, dbNum);
        }

        /// <summary>
        /// 获取哈希集中指定字段的值
        /// </summary>
        public Dictionary<string, string> HMGet(string key, IList<string> fields, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // An empty list is refused as well as a null one, both with ArgumentNullException, so
            // the helper always gets at least one field.
            if (fields == null || fields.Count == 0)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            var result = new Dictionary<string, string>();
            // hashValues is positional: hashValues[i] is the value for fields[i].
            var hashValues = CSRedisCoreHelper.HMGet(key, dbNum, fields.ToArray());
            // Fields are paired with values by index, and a repeated field keeps its first value.
            // Example: fields ["x","y","x"] gives {x, y}, with x from index 0. A missing field's
            // entry holds whatever the helper returned for it.
            for (int i = 0; i < fields.Count(); i++)
            {
                if (!result.ContainsKey(fields[i]))
                {
                    result.Add(fields[i], hashValues[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// 异步获取哈希集中指定字段的值
        /// </summary>
        public async Task<Dictionary<string, string>> HMGetAsync(string key, IList<string> fields, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (fields == null || fields.Count == 0)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            var dict = new Dictionary<string, string>();
            var hashValues = await CSRedisCoreHelper.HMGetAsync(key, dbNum, fields.ToArray());
            for (int i = 0; i < fields.Count(); i++)
            {
                if (!dict.ContainsKey(fields[i]))
                {
                    dict.Add(fields[i], hashValues[i]);
                }
            }
            return dict;
        }

        /// <summary>
        /// 将多个 field-value (域-值)对设置到哈希表 key 中，这个命令会覆盖哈希表中已存在的域。
        /// </summary>
        /// <param name="key">缓存Key</param>
        /// <param name="vals">域-值</param>
        /// <param name="dbNum">数据库</param>
        /// <param name="expiration">过期时间</param>
        public bool HMSet(string key, Dictionary<string, string> vals, int dbNum = 0, TimeSpan? expiration = null)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (vals == null || vals.Count == 0)
            {
                throw new ArgumentNullException(nameof(vals));
            }
            // The dictionary is flattened into alternating field and value entries. Example: {a:
            // "1", b: "2"} becomes ["a", "1", "b", "2"].
            var hashSet = new List<object>();
            foreach (var item in vals)
            {
                hashSet.Add(item.Key);
                hashSet.Add(item.Value);
            }
            CSRedisCoreHelper.HMSet(key, dbNum, hashSet.ToArray());
            // With no expiration the method returns true without another call; otherwise it
            // returns the helper's Expire result. The write and the timeout are separate commands.
            return expiration == null || CSRedisCoreHelper.Expire(key, expiration.Value, dbNum);
        }

        /// <summary>
        /// 异步将多个 field-value (域-值)对设置到哈希表 key 中，这个命令会覆盖哈希表中已存在的域。
        /// </summary>
        /// <param name="key">缓存Key</param>
        /// <param name="vals">域-值</param>
        /// <param name="dbNum">数据库</param>
        /// <param name="expiration">过期时间</param>
        public async Task<bool> HMSetAsync(string key, Dictionary<string, string> vals, int dbNum = 0, TimeSpan? expiration = null)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (vals == null || vals.Count == 0)
            {
                throw new ArgumentNullException(nameof(vals));
            }
            // Flattened the same way as in HMSet, into field, value, field, value order.
            var hashSet = new List<object>();
            foreach (var item in vals)
            {
                hashSet.Add(item.Key);
                hashSet.Add(item.Value);
            }
            await CSRedisCoreHelper.HMSetAsync(key, dbNum, hashSet.ToArray());
            return expiration == null || CSRedisCoreHelper.Expire(key, expiration.Value, dbNum);
        }

        /// <summary>
        /// 设置哈希表中字段的值
        /// </summary>
        /// <param name="key">缓存Key</param>
        /// <param name="field">字段</param>
        /// <param name="cacheValue">值</param>
        /// <param name="dbNum">数据库</param>
        public bool HSet(string key, string field, string cacheValue, int dbNum = 0)
        {
            // cacheValue is not checked, so a null or empty value goes to the helper as given.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            // The boolean is the helper's result for the field write.
            return CSRedisCoreHelper.HSet(key, field, cacheValue, dbNum);
        }

        /// <summary>
        /// 异步设置哈希表中字段的值
        /// </summary>
        /// <param name="key">缓存Key</param>
        /// <param name="field">字段</param>
        /// <param name="cacheValue">值</param>
        /// <param name="dbNum">数据库</param>
        public async Task<bool> HSetAsync(string key, string field, string cacheValue, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }
            return await CSRedisCoreHelper.HSetAsync(key, field, cacheValue, dbNum);
        }

        /// <summary>
        /// 获取哈希表的值
        /// </summary>
        public List<string> HVals(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The values come back in the helper's order and are copied into a new list.
            return CSRedisCoreHelper.HVals(key, dbNum).ToList();
        }

        /// <summary>
        /// 异步获取哈希表的值
        /// </summary>
        public async Task<List<string>> HValsAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The awaited array is converted, not the Task, as in HKeysAsync.
            return (await CSRedisCoreHelper.HValsAsync(key, dbNum)).ToList();
        }
        #endregion

        #region Lock
        /// <summary>
        /// 同步锁定 锁定失败返回Null并执行notLockFunc
        /// </summary>
        /// <param name="lockKey">锁名</param>
        /// <param name="expiration">锁存活时间</param>
        /// <param name="waitTime">等待锁时间 暂未启动</param>
        /// <param name="retryTime">重试间隔时间 暂未启动</param>
        /// <param name="LockFunc">加锁成功执行的方法</param>
        /// <param name="notLockFunc">加锁失败执行的方法</param>
        public T TryLock<T>(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Func<T> LockFunc, Action notLockFunc)
        {
            if (string.IsNullOrWhiteSpace(lockKey))
            {
                throw new ArgumentNullException(nameof(lockKey));
            }
            // The lock is taken when SETNX creates the key with this caller's token; any later
            // caller finds the key and falls through to notLockFunc. The key goes away when the
            // holder deletes it or the expiry set below fires.
            var token = Guid.NewGuid().ToString("N");
            if (CSRedisCoreHelper.SetNx(lockKey, token))
            {
                // The expiry is set in a separate command after SETNX. If the process
                // stops between the two calls, or expiration is null, the key has no timeout and
                // every later TryLock on this name fails until something deletes it.
                if (expiration.HasValue)
                {
                    CSRedisCoreHelper.Expire(lockKey, expiration.Value);
                }
                try
                {
                    // LockFunc's value is returned only after the finally block has sent the
                    // release.
                    return LockFunc.Invoke();
                }
                catch (Exception)
                {
                    // A bare throw keeps the original exception and stack trace, and the release
                    // in finally still runs.
                    throw;
                }
                finally
                {
                    // The release deletes the key in database 0, whatever the caller's other calls
                    // use, and only while it still holds this caller's token: once the expiry has
                    // fired, the name may belong to another caller.
                    CSRedisCoreHelper.Eval(ReleaseLockScript, lockKey, 0, token);
                }

            }
            // Runs only when the key already existed, and the method then returns
            // default(T). A caller cannot tell a failed lock from a LockFunc that returned
            // default.
            notLockFunc.Invoke();
            return default;
        }


        /// <summary>
        /// 同步锁定 锁定失败执行notLockFunc
        /// </summary>
        /// <param name="lockKey">锁名</param>
        /// <param name="expiration">锁存活时间</param>
        /// <param name="waitTime">等待锁时间 暂未启动</param>
        /// <param name="retryTime">重试间隔时间 暂未启动</param>
        /// <param name="LockFunc">加锁成功执行的方法</param>
        /// <param name="notLockFunc">加锁失败执行的方法</param>
        public void TryLock(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Action LockFunc, Action notLockFunc)
        {
            if (string.IsNullOrWhiteSpace(lockKey))
            {
                throw new ArgumentNullException(nameof(lockKey));
            }
            // The first caller to create the key owns the lock. Other callers go to notLockFunc.
            var token = Guid.NewGuid().ToString("N");
            // Apart from returning nothing, the steps match the generic TryLock: SETNX with a
            // fresh token, an optional Expire, LockFunc, then the release that checks the token.
            if (CSRedisCoreHelper.SetNx(lockKey, token))
            {
                if (expiration.HasValue)
                {
                    CSRedisCoreHelper.Expire(lockKey, expiration.Value);
                }
                try
                {
                    LockFunc.Invoke();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The release runs even when LockFunc throws. It deletes nothing if lockKey no
                    // longer holds this call's token.
                    CSRedisCoreHelper.Eval(ReleaseLockScript, lockKey, 0, token);
                }
                // The return keeps notLockFunc from also running after a successful lock.
                return;
            }
            // notLockFunc runs only when another holder already owned the key.
            notLockFunc.Invoke();
        }


        /// <summary>
        /// 异步锁定 锁定失败返回Null并执行notLockFunc
        /// </summary>
        /// <param name="lockKey">锁名</param>
        /// <param name="expiration">锁存活时间</param>
        /// <param name="waitTime">等待锁时间 暂未启动</param>
        /// <param name="retryTime">重试间隔时间 暂未启动</param>
        /// <param name="LockFunc">加锁成功执行的方法</param>
        /// <param name="notLockFunc">加锁失败执行的方法</param>
        public async Task<T> TryLockAsync<T>(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Func<T> LockFunc, Action notLockFunc)
        {
            if (string.IsNullOrWhiteSpace(lockKey))
            {
                throw new ArgumentNullException(nameof(lockKey));
            }
            // The ownership test is the same as in the synchronous version: the call that creates
            // the key holds the lock.
            var token = Guid.NewGuid().ToString("N");
            if (await CSRedisCoreHelper.SetNxAsync(lockKey, token))
            {
                if (expiration.HasValue)
                {
                    await CSRedisCoreHelper.ExpireAsync(lockKey, expiration.Value);
                }
                T result;
                try
                {
                    // LockFunc is a plain Func<T>, so it runs synchronously on the current thread;
                    // only the Redis calls around it are awaited.
                    result = LockFunc.Invoke();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The release is awaited before result is returned, so by the time the caller
                    // resumes, the key has been deleted if it still held this token.
                    await CSRedisCoreHelper.EvalAsync(ReleaseLockScript, lockKey, 0, token);
                }
                return result;
            }
            // As in the synchronous version, failing to lock runs notLockFunc synchronously and
            // returns default(T).
            notLockFunc.Invoke();
            return default;
        }


        /// <summary>
        /// 异步锁定 锁定失败返回Null并执行notLockFunc
        /// </summary>
        /// <param name="lockKey">锁名</param>
        /// <param name="expiration">锁存活时间</param>
        /// <param name="waitTime">等待锁时间 暂未启动</param>
        /// <param name="retryTime">重试间隔时间 暂未启动</param>
        /// <param name="LockFunc">加锁成功执行的方法</param>
        /// <param name="notLockFunc">加锁失败执行的方法</param>
        public async Task<T> TryLockAsync<T>(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Func<Task<T>> LockFunc, Action notLockFunc)
        {
            if (string.IsNullOrWhiteSpace(lockKey))
            {
                throw new ArgumentNullException(nameof(lockKey));
            }
            var token = Guid.NewGuid().ToString("N");
            if (await CSRedisCoreHelper.SetNxAsync(lockKey, token))
            {
                if (expiration.HasValue)
                {
                    await CSRedisCoreHelper.ExpireAsync(lockKey, expiration.Value);
                }
                T result;
                try
                {
                    // The task from LockFunc is awaited inside try, so the lock stays held for the
                    // whole asynchronous run, and a faulted task still reaches the release in
                    // finally.
                    result = await LockFunc.Invoke();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    await CSRedisCoreHelper.EvalAsync(ReleaseLockScript, lockKey, 0, token);
                }

                return result;
            }
            notLockFunc.Invoke();
            // A caller sees default(T) both when locking failed and when LockFunc produced
            // default.
            return default;
        }

        /// <summary>
        /// 不阻塞的加锁调用
        /// </summary>
        /// <param name="lockKey">锁标识</param>
        /// <param name="expiration">锁时长，指定时间内未释放会被强制释放</param>
        /// <param name="autoDelay">自动延长锁时长，看门狗线程在expire时间内自动延长锁的时间</param>
        /// <returns>返回分布式锁，加锁失败返回null</returns>
        public JyDistributedLock Lock(string lockKey, TimeSpan expiration, bool autoDelay = true)
        {
            if (string.IsNullOrWhiteSpace(lockKey))
            {
                throw new ArgumentNullException(nameof(lockKey));
            }
            // CSRedisCore's own lock is used here instead of the SETNX scheme above. A null
            // result means the lock was already held, and then this method also returns null.
            var csLock = CSRedisCoreHelper.Lock(lockKey, expiration, autoDelay);

            if (csLock != null)
            {
                // The returned object holds only a delegate that calls csLock.Unlock, so the lock
                // is released when that delegate runs.
                return new JyDistributedLock(() =>
                {
                    csLock.Unlock();
                });
            }
            return null;
        }
        #endregion

        #region Set
        /// <summary> 
        /// 向集合添加一个或多个成员 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="members">一个或多个成员</param> 
        public async Task<long> SAddAsync<T>(string key, int dbNum = 0, params T[] members)
        {
            // Only the key is checked. members is passed through, so an empty params list reaches
            // the helper unchanged.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // In Redis, SADD counts only the members that were newly added, not ones already in
            // the set.
            return await CSRedisCoreHelper.SAddAsync(key, dbNum, members);
        }

        /// <summary> 
        /// 获取集合中的成员数量 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<long> SCardAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SCardAsync(key, dbNum);
        }

        /// <summary> 
        /// 返回给定所有集合的差集 
        /// </summary> 
        /// <param name="keys">缓存Key</param> 
        public async Task<string[]> SDiffAsync(int dbNum = 0, params string[] keys)
        {
            // keys is checked only for null. An empty array or null entries go to the helper as
            // given.
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            return await CSRedisCoreHelper.SDiffAsync(dbNum, keys);
        }

        /// <summary> 
        /// 返回给定所有集合的差集 
        /// </summary> 
        /// <param name="keys">缓存Key</param> 
        public async Task<T[]> SDiffAsync<T>(int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // Turning each member into T is left to the helper.
            return await CSRedisCoreHelper.SDiffAsync<T>(dbNum, keys);
        }

        /// <summary> 
        /// 返回给定所有集合的差集并存储在 destination 中 
        /// </summary> 
        /// <param name="destination">新缓存Key</param> 
        /// <param name="keys">缓存Key</param> 
        public async Task<long> SDiffStoreAsync(string destination, int dbNum = 0, params string[] keys)
        {
            // Only keys is validated; destination is passed to the helper without a check.
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // In Redis, SDIFFSTORE overwrites destination and returns the size of the stored set.
            return await CSRedisCoreHelper.SDiffStoreAsync(destination, dbNum, keys);
        }

        /// <summary> 
        /// 返回给定所有集合的交集 
        /// </summary> 
        /// <param name="keys">缓存Key</param> 
        public async Task<string[]> SInterAsync(int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            return await CSRedisCoreHelper.SInterAsync(dbNum, keys);
        }

        /// <summary> 
        /// 返回给定所有集合的交集 
        /// </summary> 
        /// <param name="keys">缓存Key</param> 
        public async Task<T[]> SInterAsync<T>(int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // Turning each member into T is left to the helper, as in SDiffAsync<T>.
            return await CSRedisCoreHelper.SInterAsync<T>(dbNum, keys);
        }

        /// <summary> 
        /// 返回给定所有集合的交集并存储在 destination 中 
        /// </summary> 
        /// <param name="destination">新缓存Key</param> 
        /// <param name="keys">缓存Key</param> 
        public async Task<long> SInterStoreAsync(string destination, int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // destination is passed through unchecked, as in SDiffStoreAsync.
            return await CSRedisCoreHelper.SInterStoreAsync(destination, dbNum, keys);
        }

        /// <summary> 
        /// 判断 member 元素是否是集合 key 的成员 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="member">成员</param> 
        public async Task<bool> SIsMemberAsync(string key, object member, int dbNum = 0)
        {
            // The set methods test keys with IsNullOrEmpty, so a whitespace-only key is accepted
            // here although the hash methods reject it.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SIsMemberAsync(key, member, dbNum);
        }

        /// <summary> 
        /// 返回集合中的所有成员 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<string[]> SMembersAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SMembersAsync(key, dbNum);
        }

        /// <summary> 
        /// 返回集合中的所有成员 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<T[]> SMembersAsync<T>(string key, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Turning each member into T is left to the helper.
            return await CSRedisCoreHelper.SMembersAsync<T>(key, dbNum);
        }

        /// <summary> 
        /// 将 member 元素从 source 集合移动到 destination 集合 
        /// </summary> 
        /// <param name="source">原缓存Key</param> 
        /// <param name="destination">新缓存Key</param> 
        /// <param name="member">成员</param> 
        public async Task<bool> SMoveAsync(string source, string destination, object member, int dbNum = 0)
        {
            // Only source is checked; destination and member reach the helper as given.
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException(nameof(source));
            }
            // In Redis, SMOVE returns false when member is not in source, and then nothing is
            // moved.
            return await CSRedisCoreHelper.SMoveAsync(source, destination, member, dbNum);
        }

        /// <summary> 
        /// 移除并返回集合中的一个随机元素 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<string> SPopAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SPopAsync(key, dbNum);
        }

        /// <summary> 
        /// 移除并返回集合中的一个随机元素 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<T> SPopAsync<T>(string key, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The popped member is turned into T by the helper, and it is removed from the set
            // either way.
            return await CSRedisCoreHelper.SPopAsync<T>(key, dbNum);
        }

        /// <summary> 
        /// 移除并返回集合中的一个或多个随机元素 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="count">数量</param> 
        public async Task<string[]> SPopAsync(string key, long count, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // count selects the overload that removes several members at once; the set loses up to
            // count members.
            return await CSRedisCoreHelper.SPopAsync(key, count, dbNum);
        }

        /// <summary> 
        /// 移除并返回集合中的一个或多个随机元素 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="count">数量</param> 
        public async Task<T[]> SPopAsync<T>(string key, long count, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SPopAsync<T>(key, count, dbNum);
        }

        /// <summary> 
        /// 返回集合中的一个随机元素 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<string> SRandMemberAsync(string key, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Unlike SPopAsync, the returned member stays in the set.
            return await CSRedisCoreHelper.SRandMemberAsync(key, dbNum);
        }

        /// <summary> 
        /// 返回集合中的一个随机元素 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        public async Task<T> SRandMemberAsync<T>(string key, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SRandMemberAsync<T>(key, dbNum);
        }

        /// <summary> 
        /// 返回集合中一个或多个随机数 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="count">返回个数</param> 
        public async Task<string[]> SRandMembersAsync(string key, int count = 1, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // count defaults to 1. In Redis, a positive count returns distinct members and a
            // negative count may repeat them.
            return await CSRedisCoreHelper.SRandMembersAsync(key, count, dbNum);
        }

        /// <summary> 
        /// 返回集合中一个或多个随机数 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="count">返回个数</param> 
        public async Task<T[]> SRandMembersAsync<T>(string key, int count = 1, int dbNum = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return await CSRedisCoreHelper.SRandMembersAsync<T>(key, count, dbNum);
        }

        /// <summary> 
        /// 移除集合中一个或多个成员 
        /// </summary> 
        /// <param name="key">缓存Key</param> 
        /// <param name="members">一个或多个成员</param> 
        public async Task<long> SRemAsync<T>(string key, int dbNum = 0, params T[] members)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // In Redis, SREM counts only the members that were present and removed.
            return await CSRedisCoreHelper.SRemAsync<T>(key, dbNum, members);
        }

        /// <summary> 
        /// 返回所有给定集合的并集 
        /// </summary> 
        /// <param name="keys">缓存Key</param> 
        public async Task<string[]> SUnionAsync(int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            return await CSRedisCoreHelper.SUnionAsync(dbNum, keys);
        }

        /// <summary> 
        /// 返回所有给定集合的并集 
        /// </summary> 
        /// <param name="keys">缓存Key</param> 
        public async Task<T[]> SUnionAsync<T>(int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // The union is computed by the helper and each member is turned into T.
            return await CSRedisCoreHelper.SUnionAsync<T>(dbNum, keys);
        }

        /// <summary> 
        /// 所有给定集合的并集存储在 destination 集合中 
        /// </summary> 
        /// <param name="destination">新缓存Key</param> 
        /// <param name="keys">缓存Key</param> 
        public async Task<long> SUnionStoreAsync(string destination, int dbNum = 0, params string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            // destination is passed through unchecked, as in the other store methods.
            return await CSRedisCoreHelper.SUnionStoreAsync(destination, dbNum, keys);
        }
        #endregion
    }

}
