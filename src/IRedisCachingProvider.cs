using BelteLin.Caching.Internal;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelteLin.Caching.Abstractions
{
    /// <summary>
    /// Redis缓存驱动
    /// </summary>
    public interface IRedisCachingProvider
    {
        /// <summary>
        /// 驱动名称
        /// </summary>
        string ProviderName { get; }

        /// <summary>
        /// 判断某个数据是否已经被缓存
        /// </summary>
        bool Exists(string key, int dbNum = 0);

        /// <summary>
        /// 判断某个数据是否已经被缓存
        /// </summary>
        Task<bool> ExistsAsync(string key, int dbNum = 0);

        /// <summary>
        /// 获取单个key的值
        /// </summary>
        T Get<T>(string key, int dbNum = 0);

        /// <summary>
        /// 异步获取单个key的值
        /// </summary>
        Task<T> GetAsync<T>(string key, int dbNum = 0);

        /// <summary>
        /// 获取单个key的值
        /// </summary>
        string Get(string key, int dbNum = 0);

        /// <summary>
        /// 异步获取单个key的值
        /// </summary>
        Task<string> GetAsync(string key, int dbNum = 0);

        /// <summary>
        /// 批量获取缓存
        /// </summary>
        IDictionary<string, T> GetAll<T>(IEnumerable<string> keys, int dbNum = 0);

        /// <summary>
        /// 异步批量获取缓存
        /// </summary>
        Task<IDictionary<string, T>> GetAllAsync<T>(IEnumerable<string> keys, int dbNum = 0);

        /// <summary>
        /// 刷新单个key的值
        /// </summary>
        void Refresh<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null);

        /// <summary>
        /// 刷新单个key的值
        /// </summary>
        Task RefreshAsync<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null);

        /// <summary>
        /// 删除单个key
        /// </summary>
        long Del(string key, int dbNum = 0);

        /// <summary>
        /// 删除单个key
        /// </summary>
        Task<long> DelAsync(string key, int dbNum = 0);

        /// <summary>
        /// 批量删除缓存
        /// </summary>
        long DelAll(IEnumerable<string> keys, int dbNum = 0);

        /// <summary>
        /// 批量删除缓存
        /// </summary>
        Task<long> DelAllAsync(IEnumerable<string> keys, int dbNum = 0);

        /// <summary>
        /// 设置单个key的值
        /// </summary>
        void Set<T>(string key, T value, TimeSpan? expiration = null, int dbNum = 0);

        /// <summary>
        /// 异步设置单个key的值
        /// </summary>
        Task SetAsync<T>(string key, T value, TimeSpan? expiration = null, int dbNum = 0);

        /// <summary>
        /// 设置单个key的值
        /// </summary>
        void Set(string key, string value, TimeSpan? expiration = null, int dbNum = 0);

        /// <summary>
        /// 异步设置单个key的值
        /// </summary>
        Task SetAsync(string key, string value, TimeSpan? expiration = null, int dbNum = 0);

        /// <summary>
        /// 批量设置缓存
        /// </summary>
        void SetAll<T>(IDictionary<string, T> values, TimeSpan? expiration = null, int dbNum = 0);

        /// <summary>
        /// 异步批量设置缓存
        /// </summary>
        Task SetAllAsync<T>(IDictionary<string, T> values, TimeSpan? expiration = null, int dbNum = 0);

        /// <summary>
        /// key不存在时设置单个key的值
        /// </summary>
        bool TrySet<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null);

        /// <summary>
        /// key不存在时设置单个key的值
        /// </summary>
        Task<bool> TrySetAsync<T>(string key, T value, int dbNum = 0, TimeSpan? expiration = null);

        /// <summary>
        /// 返回与pattern模式匹配的所有key
        /// </summary>
        string[] GetKeys(string pattern, int dbNum = 0);

        /// <summary>
        /// 异步返回与pattern模式匹配的所有key
        /// </summary>
        Task<string[]> GetKeysAsync(string pattern, int dbNum = 0);

        /// <summary>
        /// 返回与pattern模式匹配的所有key后删除
        /// </summary>
        long DeleteKeyPattern(string pattern, int dbNum = 0);

        /// <summary>
        /// 异步返回与pattern模式匹配的所有key后删除
        /// </summary>
        Task<long> DeleteKeyPatternAsync(string pattern, int dbNum = 0);

        /// <summary>
        /// 增长
        /// </summary>
        long Incr(string key, long incrVal = 1, int dbNum = 0);

        /// <summary>
        /// 异步增长
        /// </summary>
        Task<long> IncrByAsync(string key, long incrVal = 1, int dbNum = 0);

        /// <summary>
        /// 递减
        /// </summary>
        long Decr(string key, long incrVal = 1, int dbNum = 0);

        /// <summary>
        /// 异步递减
        /// </summary>
        Task<long> DecrByAsync(string key, long incrVal = 1, int dbNum = 0);

        /// <summary>
        /// 过期
        /// </summary>
        void Expire(string key, TimeSpan timeout, int dbNum = 0);

        /// <summary>
        /// 异步过期
        /// </summary>
        Task ExpireAsync(string key, TimeSpan timeout, int dbNum = 0);

        /// <summary>
        /// 过期
        /// </summary>
        void Expire(string key, ExpirationMode mode, TimeSpan timeout, int dbNum = 0);

        /// <summary>
        /// 异步过期
        /// </summary>
        Task ExpireAsync(string key, ExpirationMode mode, TimeSpan timeout, int dbNum = 0);

        /// <summary>
        /// 哈希集删除
        /// </summary>
        long HDel(string key, IList<string> fields = null, int dbNum = 0);

        /// <summary>
        /// 异步哈希集删除
        /// </summary>
        Task<long> HDelAsync(string key, IList<string> fields = null, int dbNum = 0);

        /// <summary>
        /// 判断某个数据是否已经被缓存
        /// </summary>
        bool HExists(string key, string field, int dbNum = 0);

        /// <summary>
        /// 异步判断某个数据是否已经被缓存
        /// </summary>
        Task<bool> HExistsAsync(string key, string field, int dbNum = 0);

        /// <summary>
        /// 哈希值
        /// </summary>
        string HGet(string key, string field, int dbNum = 0);

        /// <summary>
        /// 异步哈希值
        /// </summary>
        Task<string> HGetAsync(string key, string field, int dbNum = 0);

        /// <summary>
        /// 获取指定key的所有Hash字段和值
        /// </summary>
        Dictionary<string, string> HGetAll(string key, int dbNum = 0);

        /// <summary>
        /// 异步获取指定key的所有Hash字段和值
        /// </summary>
        Task<Dictionary<string, string>> HGetAllAsync(string key, int dbNum = 0);

        /// <summary>
        /// 递增
        /// </summary>
        long HIncrBy(string key, string field, long val = 1, int dbNum = 0);

        /// <summary>
        /// 异步递增
        /// </summary>
        Task<long> HIncrByAsync(string key, string field, long val = 1, int dbNum = 0);

        /// <summary>
        /// 获取哈希集的所有字段
        /// </summary>
        List<string> HKeys(string key, int dbNum = 0);

        /// <summary>
        /// 异步获取哈希集的所有字段
        /// </summary>
        Task<List<string>> HKeysAsync(string key, int dbNum = 0);

        /// <summary>
        /// 获取哈希集的字段数量
        /// </summary>
        long HLen(string key, int dbNum = 0);

        /// <summary>
        /// 异步获取哈希集的字段数量
        /// </summary>
        Task<long> HLenAsync(string key, int dbNum = 0);

        /// <summary>
        /// 获取哈希集中指定字段的值
        /// </summary>
        Dictionary<string, string> HMGet(string key, IList<string> fields, int dbNum = 0);

        /// <summary>
        /// 异步获取哈希集中指定字段的值
        /// </summary>
        Task<Dictionary<string, string>> HMGetAsync(string key, IList<string> fields, int dbNum = 0);

        /// <summary>
        /// 将多个 field-value (域-值)对设置到哈希表 key 中，这个命令会覆盖哈希表中已存在的域。
        /// </summary>
        bool HMSet(string key, Dictionary<string, string> vals, int dbNum = 0, TimeSpan? expiration = null);

        /// <summary>
        /// 异步将多个 field-value (域-值)对设置到哈希表 key 中，这个命令会覆盖哈希表中已存在的域。
        /// </summary>
        Task<bool> HMSetAsync(string key, Dictionary<string, string> vals, int dbNum = 0, TimeSpan? expiration = null);

        /// <summary>
        /// 设置哈希表中字段的值
        /// </summary>
        bool HSet(string key, string field, string cacheValue, int dbNum = 0);

        /// <summary>
        /// 异步设置哈希表中字段的值
        /// </summary>
        Task<bool> HSetAsync(string key, string field, string cacheValue, int dbNum = 0);

        /// <summary>
        /// 获取哈希表的值
        /// </summary>
        List<string> HVals(string key, int dbNum = 0);

        /// <summary>
        /// 异步获取哈希表的值
        /// </summary>
        Task<List<string>> HValsAsync(string key, int dbNum = 0);

        /// <summary>
        /// 同步锁定 锁定失败返回Null并执行notLockFunc
        /// </summary>
        T TryLock<T>(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Func<T> LockFunc, Action notLockFunc);

        /// <summary>
        /// 同步锁定 锁定失败执行notLockFunc
        /// </summary>
        void TryLock(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Action LockFunc, Action notLockFunc);

        /// <summary>
        /// 异步锁定 锁定失败返回Null并执行notLockFunc
        /// </summary>
        Task<T> TryLockAsync<T>(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Func<T> LockFunc, Action notLockFunc);

        /// <summary>
        /// 异步锁定 锁定失败返回Null并执行notLockFunc
        /// </summary>
        Task<T> TryLockAsync<T>(string lockKey, TimeSpan? expiration, TimeSpan? waitTime, TimeSpan? retryTime, Func<Task<T>> LockFunc, Action notLockFunc);

        /// <summary>
        /// 不阻塞的加锁调用
        /// </summary>
        JyDistributedLock Lock(string lockKey, TimeSpan expiration, bool autoDelay = true);

        /// <summary>
        /// 向集合添加一个或多个成员
        /// </summary>
        Task<long> SAddAsync<T>(string key, int dbNum = 0, params T[] members);

        /// <summary>
        /// 获取集合中的成员数量
        /// </summary>
        Task<long> SCardAsync(string key, int dbNum = 0);

        /// <summary>
        /// 返回给定所有集合的差集
        /// </summary>
        Task<string[]> SDiffAsync(int dbNum = 0, params string[] keys);

        /// <summary>
        /// 返回给定所有集合的差集
        /// </summary>
        Task<T[]> SDiffAsync<T>(int dbNum = 0, params string[] keys);

        /// <summary>
        /// 返回给定所有集合的差集并存储在 destination 中
        /// </summary>
        Task<long> SDiffStoreAsync(string destination, int dbNum = 0, params string[] keys);

        /// <summary>
        /// 返回给定所有集合的交集
        /// </summary>
        Task<string[]> SInterAsync(int dbNum = 0, params string[] keys);

        /// <summary>
        /// 返回给定所有集合的交集
        /// </summary>
        Task<T[]> SInterAsync<T>(int dbNum = 0, params string[] keys);

        /// <summary>
        /// 返回给定所有集合的交集并存储在 destination 中
        /// </summary>
        Task<long> SInterStoreAsync(string destination, int dbNum = 0, params string[] keys);

        /// <summary>
        /// 判断 member 元素是否是集合 key 的成员
        /// </summary>
        Task<bool> SIsMemberAsync(string key, object member, int dbNum = 0);

        /// <summary>
        /// 返回集合中的所有成员
        /// </summary>
        Task<string[]> SMembersAsync(string key, int dbNum = 0);

        /// <summary>
        /// 返回集合中的所有成员
        /// </summary>
        Task<T[]> SMembersAsync<T>(string key, int dbNum = 0);

        /// <summary>
        /// 将 member 元素从 source 集合移动到 destination 集合
        /// </summary>
        Task<bool> SMoveAsync(string source, string destination, object member, int dbNum = 0);

        /// <summary>
        /// 移除并返回集合中的一个随机元素
        /// </summary>
        Task<string> SPopAsync(string key, int dbNum = 0);

        /// <summary>
        /// 移除并返回集合中的一个随机元素
        /// </summary>
        Task<T> SPopAsync<T>(string key, int dbNum = 0);

        /// <summary>
        /// 移除并返回集合中的一个或多个随机元素
        /// </summary>
        Task<string[]> SPopAsync(string key, long count, int dbNum = 0);

        /// <summary>
        /// 移除并返回集合中的一个或多个随机元素
        /// </summary>
        Task<T[]> SPopAsync<T>(string key, long count, int dbNum = 0);

        /// <summary>
        /// 返回集合中的一个随机元素
        /// </summary>
        Task<string> SRandMemberAsync(string key, int dbNum = 0);

        /// <summary>
        /// 返回集合中的一个随机元素
        /// </summary>
        Task<T> SRandMemberAsync<T>(string key, int dbNum = 0);

        /// <summary>
        /// 返回集合中一个或多个随机数
        /// </summary>
        Task<string[]> SRandMembersAsync(string key, int count = 1, int dbNum = 0);

        /// <summary>
        /// 返回集合中一个或多个随机数
        /// </summary>
        Task<T[]> SRandMembersAsync<T>(string key, int count = 1, int dbNum = 0);

        /// <summary>
        /// 移除集合中一个或多个成员
        /// </summary>
        Task<long> SRemAsync<T>(string key, int dbNum = 0, params T[] members);

        /// <summary>
        /// 返回所有给定集合的并集
        /// </summary>
        Task<string[]> SUnionAsync(int dbNum = 0, params string[] keys);

        /// <summary>
        /// 返回所有给定集合的并集
        /// </summary>
        Task<T[]> SUnionAsync<T>(int dbNum = 0, params string[] keys);

        /// <summary>
        /// 所有给定集合的并集存储在 destination 集合中
        /// </summary>
        Task<long> SUnionStoreAsync(string destination, int dbNum = 0, params string[] keys);
    }
}
