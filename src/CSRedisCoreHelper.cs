/*
 * Exposes Redis string, key, hash and set commands as static methods that each forward to a
 * CSRedisClient chosen by database number. Initialization stores one connection string. GetClient
 * creates a client for each database on first use by appending the database number to that string,
 * caches it in a shared dictionary under a lock, and reuses it afterwards. Synchronous and Async
 * variants mirror each other and return the client's results unchanged. ToKeyValues flattens
 * dictionaries for the multi-key setters. Initialization must run before the first command.
 */
using CSRedis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelteLin.Caching.CSRedisCore
{
    /// <summary>
    /// CSRedis帮助类，每个数据库一个CSRedisClient
    /// </summary>
    public static class CSRedisCoreHelper
    {
        /// <summary>
        /// Holds one client per database number for the life of the process; entries are added in
        /// GetClient and never removed or replaced.
        /// </summary>
        private static readonly Dictionary<int, CSRedisClient> _clients = new Dictionary<int, CSRedisClient>();
        /// <summary>
        /// Read by GetClient each time a new database client is built; assigned only by
        /// Initialization, outside the dictionary lock.
        /// </summary>
        private static string _connectionString;

        /// <summary>
        /// 初始化连接字符串
        /// </summary>
        /// <param name="connectionString">例如 127.0.0.1:6379,password=123456</param>
        public static void Initialization(string connectionString)
        {
            // Empty and whitespace-only strings are rejected here, so a stored value is never
            // blank. The null case still reports ArgumentNullException.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }
            // Clients already cached keep the string they were built with, because the cache is
            // keyed only by database number. Calling Initialization again affects only databases
            // first used after that call.
            _connectionString = connectionString;
        }

        /// <summary>
        /// 获取数据库dbNum的CSRedisClient，首次使用时创建
        /// </summary>
        private static CSRedisClient GetClient(int dbNum)
        {
            // The dictionary itself is the lock object, so lookup and insertion happen as one step
            // and two threads asking for the same new database cannot both add a client. The lock
            // is also held while a client is constructed, so callers for other databases wait
            // during that time.
            lock (_clients)
            {
                if (!_clients.TryGetValue(dbNum, out var client))
                {
                    client = new CSRedisClient(_connectionString + ",defaultDatabase=" + dbNum);
                    _clients.Add(dbNum, client);
                }
                return client;
            }
        }

        /// <summary>
        /// 将字典展开为 key, value, key, value ...
        /// </summary>
        private static object[] ToKeyValues<T>(IDictionary<string, T> values)
        {
            // Produces the alternating key and value array that MSet expects. For example, {"a":
            // 1, "b": 2} becomes ["a", 1, "b", 2], in the dictionary's enumeration order. An empty
            // dictionary yields an empty array.
            return values.SelectMany(item => new object[] { item.Key, item.Value }).ToArray();
        }

        #region String and Key
        /// <summary>
        /// 判断key是否存在
        /// </summary>
        public static bool Exists(string key, int dbNum = 0)
        {
            // Every wrapper below follows this shape: it resolves the client for dbNum, creating
            // it on first use, then passes the remaining arguments to the same-named CSRedisClient
            // method.
            return GetClient(dbNum).Exists(key);
        }

        /// <summary>
        /// 异步判断key是否存在
        /// </summary>
        public static Task<bool> ExistsAsync(string key, int dbNum = 0)
        {
            // The Async wrappers are not async methods, so GetClient runs synchronously. Any
            // exception it raises is thrown at the call itself, not stored in the returned task.
            return GetClient(dbNum).ExistsAsync(key);
        }

        /// <summary>
        /// 获取key的值
        /// </summary>
        public static string Get(string key, int dbNum = 0)
        {
            return GetClient(dbNum).Get(key);
        }

        /// <summary>
        /// 异步获取key的值
        /// </summary>
        public static Task<string> GetAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).GetAsync(key);
        }

        /// <summary>
        /// 获取key的值
        /// </summary>
        public static T Get<T>(string key, int dbNum = 0)
        {
            return GetClient(dbNum).Get<T>(key);
        }

        /// <summary>
        /// 异步获取key的值
        /// </summary>
        public static Task<T> GetAsync<T>(string key, int dbNum = 0)
        {
            return GetClient(dbNum).GetAsync<T>(key);
        }

        /// <summary>
        /// 获取多个key的值
        /// </summary>
        public static T[] MGet<T>(int dbNum = 0, params string[] keys)
        {
            // Because dbNum comes before the params array, a caller passing keys positionally must
            // supply it first, as in MGet<string>(0, "a", "b").
            return GetClient(dbNum).MGet<T>(keys);
        }

        /// <summary>
        /// 异步获取多个key的值
        /// </summary>
        public static Task<T[]> MGetAsync<T>(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).MGetAsync<T>(keys);
        }

        /// <summary>
        /// 设置key的值，expireSeconds为-1时不过期
        /// </summary>
        public static bool Set(string key, object value, int expireSeconds, RedisExistence? exists, int dbNum = 0)
        {
            // A null exists argument is passed through unchanged. The library receives it as a
            // plain set with no existence condition.
            return GetClient(dbNum).Set(key, value, expireSeconds, exists);
        }

        /// <summary>
        /// 异步设置key的值，expireSeconds为-1时不过期
        /// </summary>
        public static Task<bool> SetAsync(string key, object value, int expireSeconds, RedisExistence? exists, int dbNum = 0)
        {
            return GetClient(dbNum).SetAsync(key, value, expireSeconds, exists);
        }

        /// <summary>
        /// 设置key的值
        /// </summary>
        public static bool Set(string key, object value, TimeSpan expire, RedisExistence? exists, int dbNum = 0)
        {
            // This overload takes the lifetime as a TimeSpan and leaves any conversion to the
            // client library.
            return GetClient(dbNum).Set(key, value, expire, exists);
        }

        /// <summary>
        /// 异步设置key的值
        /// </summary>
        public static Task<bool> SetAsync(string key, object value, TimeSpan expire, RedisExistence? exists, int dbNum = 0)
        {
            return GetClient(dbNum).SetAsync(key, value, expire, exists);
        }

        /// <summary>
        /// 同时设置多个key的值
        /// </summary>
        public static bool MSet<T>(int dbNum, IDictionary<string, T> values)
        {
            // The dictionary is flattened first, because the client's MSet takes one alternating
            // key and value array, not a dictionary.
            return GetClient(dbNum).MSet(ToKeyValues(values));
        }

        /// <summary>
        /// 异步同时设置多个key的值
        /// </summary>
        public static Task<bool> MSetAsync<T>(int dbNum, IDictionary<string, T> values)
        {
            return GetClient(dbNum).MSetAsync(ToKeyValues(values));
        }

        /// <summary>
        /// key不存在时设置key的值
        /// </summary>
        public static bool SetNx(string key, object value, int dbNum = 0)
        {
            // SetNx applies no expiration, so a key written this way stays until it is deleted or
            // given an expiry by Expire or ExpireAt.
            return GetClient(dbNum).SetNx(key, value);
        }

        /// <summary>
        /// 异步key不存在时设置key的值
        /// </summary>
        public static Task<bool> SetNxAsync(string key, object value, int dbNum = 0)
        {
            return GetClient(dbNum).SetNxAsync(key, value);
        }

        /// <summary>
        /// 删除key
        /// </summary>
        public static long Del(int dbNum = 0, params string[] keys)
        {
            // The result is the number of keys actually removed, so keys that did not exist do not
            // count. For example, deleting "a" and "b" when only "a" exists returns 1.
            return GetClient(dbNum).Del(keys);
        }

        /// <summary>
        /// 异步删除key
        /// </summary>
        public static Task<long> DelAsync(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).DelAsync(keys);
        }

        /// <summary>
        /// 查找与pattern匹配的key
        /// </summary>
        public static string[] Keys(string pattern, int dbNum = 0)
        {
            // This uses the Redis KEYS pattern syntax, such as "user:*", and matches only within
            // the database selected by dbNum.
            return GetClient(dbNum).Keys(pattern);
        }

        /// <summary>
        /// 异步查找与pattern匹配的key
        /// </summary>
        public static Task<string[]> KeysAsync(string pattern, int dbNum = 0)
        {
            return GetClient(dbNum).KeysAsync(pattern);
        }

        /// <summary>
        /// 将key的值加上value
        /// </summary>
        public static long IncrBy(string key, long value, int dbNum = 0)
        {
            // Redis INCRBY accepts a negative value, so IncrBy(key, -5) decreases the number. A
            // missing key is treated as 0, so the first IncrBy(key, 3) returns 3.
            return GetClient(dbNum).IncrBy(key, value);
        }

        /// <summary>
        /// 异步将key的值加上value
        /// </summary>
        public static Task<long> IncrByAsync(string key, long value, int dbNum = 0)
        {
            return GetClient(dbNum).IncrByAsync(key, value);
        }

        /// <summary>
        /// 执行Lua脚本，key为KEYS[1]，args为ARGV
        /// </summary>
        public static object Eval(string script, string key, int dbNum = 0, params object[] args)
        {
            // The key is the script's only KEYS entry. The args array, possibly empty, becomes
            // ARGV in the given order.
            return GetClient(dbNum).Eval(script, key, args);
        }

        /// <summary>
        /// 异步执行Lua脚本，key为KEYS[1]，args为ARGV
        /// </summary>
        public static Task<object> EvalAsync(string script, string key, int dbNum = 0, params object[] args)
        {
            return GetClient(dbNum).EvalAsync(script, key, args);
        }

        /// <summary>
        /// 设置key的过期时间
        /// </summary>
        public static bool Expire(string key, TimeSpan expire, int dbNum = 0)
        {
            // Expire sets a relative lifetime. ExpireAt below sets an absolute point in time
            // instead.
            return GetClient(dbNum).Expire(key, expire);
        }

        /// <summary>
        /// 异步设置key的过期时间
        /// </summary>
        public static Task<bool> ExpireAsync(string key, TimeSpan expire, int dbNum = 0)
        {
            return GetClient(dbNum).ExpireAsync(key, expire);
        }

        /// <summary>
        /// 设置key在指定时间过期
        /// </summary>
        public static bool ExpireAt(string key, DateTime expire, int dbNum = 0)
        {
            return GetClient(dbNum).ExpireAt(key, expire);
        }

        /// <summary>
        /// 异步设置key在指定时间过期
        /// </summary>
        public static Task<bool> ExpireAtAsync(string key, DateTime expire, int dbNum = 0)
        {
            return GetClient(dbNum).ExpireAtAsync(key, expire);
        }

        /// <summary>
        /// 开启分布式锁，锁时长按整秒计，加锁超时返回null
        /// </summary>
        public static CSRedisClientLock Lock(string name, TimeSpan timeout, bool autoDelay)
        {
            // Locks always use database 0 and take no dbNum. The cast truncates the timeout to
            // whole seconds, so 2.9 seconds becomes 2 and anything under one second becomes 0.
            return GetClient(0).Lock(name, (int)timeout.TotalSeconds, autoDelay);
        }

        #endregion

        #region Hash
        /// <summary>
        /// 删除哈希表字段
        /// </summary>
        public static long HDel(string key, int dbNum = 0, params string[] fields)
        {
            // The fields follow dbNum because of the params array, as in HDel("user", 0, "name",
            // "city").
            return GetClient(dbNum).HDel(key, fields);
        }

        /// <summary>
        /// 异步删除哈希表字段
        /// </summary>
        public static Task<long> HDelAsync(string key, int dbNum = 0, params string[] fields)
        {
            return GetClient(dbNum).HDelAsync(key, fields);
        }

        /// <summary>
        /// 判断哈希表字段是否存在
        /// </summary>
        public static bool HExists(string key, string field, int dbNum = 0)
        {
            return GetClient(dbNum).HExists(key, field);
        }

        /// <summary>
        /// 异步判断哈希表字段是否存在
        /// </summary>
        public static Task<bool> HExistsAsync(string key, string field, int dbNum = 0)
        {
            return GetClient(dbNum).HExistsAsync(key, field);
        }

        /// <summary>
        /// 获取哈希表字段的值
        /// </summary>
        public static string HGet(string key, string field, int dbNum = 0)
        {
            return GetClient(dbNum).HGet(key, field);
        }

        /// <summary>
        /// 异步获取哈希表字段的值
        /// </summary>
        public static Task<string> HGetAsync(string key, string field, int dbNum = 0)
        {
            return GetClient(dbNum).HGetAsync(key, field);
        }

        /// <summary>
        /// 获取哈希表所有字段和值
        /// </summary>
        public static Dictionary<string, string> HGetAll(string key, int dbNum = 0)
        {
            // The whole hash arrives as a field-to-value dictionary, so a large hash is loaded
            // into memory at once.
            return GetClient(dbNum).HGetAll(key);
        }

        /// <summary>
        /// 异步获取哈希表所有字段和值
        /// </summary>
        public static Task<Dictionary<string, string>> HGetAllAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HGetAllAsync(key);
        }

        /// <summary>
        /// 将哈希表字段的值加上value
        /// </summary>
        public static long HIncrBy(string key, string field, long value, int dbNum = 0)
        {
            // As with IncrBy, a negative value decreases the field, and a missing field starts
            // from 0.
            return GetClient(dbNum).HIncrBy(key, field, value);
        }

        /// <summary>
        /// 异步将哈希表字段的值加上value
        /// </summary>
        public static Task<long> HIncrByAsync(string key, string field, long value, int dbNum = 0)
        {
            return GetClient(dbNum).HIncrByAsync(key, field, value);
        }

        /// <summary>
        /// 获取哈希表所有字段
        /// </summary>
        public static string[] HKeys(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HKeys(key);
        }

        /// <summary>
        /// 异步获取哈希表所有字段
        /// </summary>
        public static Task<string[]> HKeysAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HKeysAsync(key);
        }

        /// <summary>
        /// 获取哈希表字段数量
        /// </summary>
        public static long HLen(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HLen(key);
        }

        /// <summary>
        /// 异步获取哈希表字段数量
        /// </summary>
        public static Task<long> HLenAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HLenAsync(key);
        }

        /// <summary>
        /// 获取哈希表多个字段的值
        /// </summary>
        public static string[] HMGet(string key, int dbNum = 0, params string[] fields)
        {
            // Redis returns the values in the same order as the requested fields, so result[i]
            // belongs to fields[i].
            return GetClient(dbNum).HMGet(key, fields);
        }

        /// <summary>
        /// 异步获取哈希表多个字段的值
        /// </summary>
        public static Task<string[]> HMGetAsync(string key, int dbNum = 0, params string[] fields)
        {
            return GetClient(dbNum).HMGetAsync(key, fields);
        }

        /// <summary>
        /// 同时设置哈希表多个字段的值
        /// </summary>
        public static bool HMSet(string key, int dbNum = 0, params object[] keyValues)
        {
            // Unlike MSet, this does not use ToKeyValues. Callers must already pass alternating
            // field and value entries, as in HMSet("user", 0, "name", "x", "city", "y").
            return GetClient(dbNum).HMSet(key, keyValues);
        }

        /// <summary>
        /// 异步同时设置哈希表多个字段的值
        /// </summary>
        public static Task<bool> HMSetAsync(string key, int dbNum = 0, params object[] keyValues)
        {
            return GetClient(dbNum).HMSetAsync(key, keyValues);
        }

        /// <summary>
        /// 设置哈希表字段的值
        /// </summary>
        public static bool HSet(string key, string field, object value, int dbNum = 0)
        {
            return GetClient(dbNum).HSet(key, field, value);
        }

        /// <summary>
        /// 异步设置哈希表字段的值
        /// </summary>
        public static Task<bool> HSetAsync(string key, string field, object value, int dbNum = 0)
        {
            return GetClient(dbNum).HSetAsync(key, field, value);
        }

        /// <summary>
        /// 获取哈希表所有值
        /// </summary>
        public static string[] HVals(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HVals(key);
        }

        /// <summary>
        /// 异步获取哈希表所有值
        /// </summary>
        public static Task<string[]> HValsAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).HValsAsync(key);
        }

        #endregion

        #region Set
        /// <summary>
        /// 向集合添加成员
        /// </summary>
        public static Task<long> SAddAsync<T>(string key, int dbNum = 0, params T[] members)
        {
            // A generic params array lets callers pass typed members. The result is how many were
            // newly added, so members already present do not count.
            return GetClient(dbNum).SAddAsync(key, members);
        }

        /// <summary>
        /// 获取集合成员数量
        /// </summary>
        public static Task<long> SCardAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).SCardAsync(key);
        }

        /// <summary>
        /// 返回集合的差集
        /// </summary>
        public static Task<string[]> SDiffAsync(int dbNum = 0, params string[] keys)
        {
            // In Redis SDIFF, the members of the first key that appear in none of the other keys
            // are returned, so the order of keys changes the result.
            return GetClient(dbNum).SDiffAsync(keys);
        }

        /// <summary>
        /// 返回集合的差集
        /// </summary>
        public static Task<T[]> SDiffAsync<T>(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).SDiffAsync<T>(keys);
        }

        /// <summary>
        /// 集合的差集存储在destination中
        /// </summary>
        public static Task<long> SDiffStoreAsync(string destination, int dbNum = 0, params string[] keys)
        {
            // The destination key is overwritten with the difference, and the returned number is
            // the size of the stored set.
            return GetClient(dbNum).SDiffStoreAsync(destination, keys);
        }

        /// <summary>
        /// 返回集合的交集
        /// </summary>
        public static Task<string[]> SInterAsync(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).SInterAsync(keys);
        }

        /// <summary>
        /// 返回集合的交集
        /// </summary>
        public static Task<T[]> SInterAsync<T>(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).SInterAsync<T>(keys);
        }

        /// <summary>
        /// 集合的交集存储在destination中
        /// </summary>
        public static Task<long> SInterStoreAsync(string destination, int dbNum = 0, params string[] keys)
        {
            // As with SDiffStoreAsync, the destination key is overwritten with the intersection,
            // and the result is its size.
            return GetClient(dbNum).SInterStoreAsync(destination, keys);
        }

        /// <summary>
        /// 判断member是否是集合的成员
        /// </summary>
        public static Task<bool> SIsMemberAsync(string key, object member, int dbNum = 0)
        {
            return GetClient(dbNum).SIsMemberAsync(key, member);
        }

        /// <summary>
        /// 返回集合的所有成员
        /// </summary>
        public static Task<string[]> SMembersAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).SMembersAsync(key);
        }

        /// <summary>
        /// 返回集合的所有成员
        /// </summary>
        public static Task<T[]> SMembersAsync<T>(string key, int dbNum = 0)
        {
            return GetClient(dbNum).SMembersAsync<T>(key);
        }

        /// <summary>
        /// 将member从source集合移动到destination集合
        /// </summary>
        public static Task<bool> SMoveAsync(string source, string destination, object member, int dbNum = 0)
        {
            // The task is true only when the member was found in source and moved. If the member
            // was not in source, nothing changes.
            return GetClient(dbNum).SMoveAsync(source, destination, member);
        }

        /// <summary>
        /// 移除并返回集合的一个随机成员
        /// </summary>
        public static Task<string> SPopAsync(string key, int dbNum = 0)
        {
            // Unlike SRandMemberAsync, SPop removes the returned member from the set.
            return GetClient(dbNum).SPopAsync(key);
        }

        /// <summary>
        /// 移除并返回集合的一个随机成员
        /// </summary>
        public static Task<T> SPopAsync<T>(string key, int dbNum = 0)
        {
            return GetClient(dbNum).SPopAsync<T>(key);
        }

        /// <summary>
        /// 移除并返回集合的多个随机成员
        /// </summary>
        public static Task<string[]> SPopAsync(string key, long count, int dbNum = 0)
        {
            return GetClient(dbNum).SPopAsync(key, count);
        }

        /// <summary>
        /// 移除并返回集合的多个随机成员
        /// </summary>
        public static Task<T[]> SPopAsync<T>(string key, long count, int dbNum = 0)
        {
            return GetClient(dbNum).SPopAsync<T>(key, count);
        }

        /// <summary>
        /// 返回集合的一个随机成员
        /// </summary>
        public static Task<string> SRandMemberAsync(string key, int dbNum = 0)
        {
            return GetClient(dbNum).SRandMemberAsync(key);
        }

        /// <summary>
        /// 返回集合的一个随机成员
        /// </summary>
        public static Task<T> SRandMemberAsync<T>(string key, int dbNum = 0)
        {
            return GetClient(dbNum).SRandMemberAsync<T>(key);
        }

        /// <summary>
        /// 返回集合的多个随机成员
        /// </summary>
        public static Task<string[]> SRandMembersAsync(string key, int count, int dbNum = 0)
        {
            // In Redis SRANDMEMBER, a positive count returns distinct members and a negative count
            // may return repeats. In both cases the set is left unchanged.
            return GetClient(dbNum).SRandMembersAsync(key, count);
        }

        /// <summary>
        /// 返回集合的多个随机成员
        /// </summary>
        public static Task<T[]> SRandMembersAsync<T>(string key, int count, int dbNum = 0)
        {
            return GetClient(dbNum).SRandMembersAsync<T>(key, count);
        }

        /// <summary>
        /// 移除集合的成员
        /// </summary>
        public static Task<long> SRemAsync<T>(string key, int dbNum = 0, params T[] members)
        {
            // The result counts only the members that were present and removed.
            return GetClient(dbNum).SRemAsync(key, members);
        }

        /// <summary>
        /// 返回集合的并集
        /// </summary>
        public static Task<string[]> SUnionAsync(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).SUnionAsync(keys);
        }

        /// <summary>
        /// 返回集合的并集
        /// </summary>
        public static Task<T[]> SUnionAsync<T>(int dbNum = 0, params string[] keys)
        {
            return GetClient(dbNum).SUnionAsync<T>(keys);
        }

        /// <summary>
        /// 集合的并集存储在destination中
        /// </summary>
        public static Task<long> SUnionStoreAsync(string destination, int dbNum = 0, params string[] keys)
        {
            // The destination key is overwritten with the union of all given sets, and the
            // returned number is the size of the stored set.
            return GetClient(dbNum).SUnionStoreAsync(destination, keys);
        }

        #endregion
    }
}
