/*
 * Wraps a release callback so that a held distributed lock is freed by disposing the object, for
 * example at the end of a using block.
 */
using System;

namespace BelteLin.Caching.Abstractions
{
    /// <summary>
    /// 分布式锁，Dispose时释放锁
    /// </summary>
    public class JyDistributedLock : IDisposable
    {
        private readonly Action _unlock;

        /// <summary>
        /// 初始化分布式锁
        /// </summary>
        /// <param name="unlock">释放锁的方法</param>
        public JyDistributedLock(Action unlock)
        {
            // The delegate is rejected at construction so that Dispose can never call a null
            // delegate.
            if (unlock == null)
            {
                throw new ArgumentNullException(nameof(unlock));
            }
            _unlock = unlock;
        }

        /// <summary>
        /// 释放锁
        /// </summary>
        public void Dispose()
        {
            _unlock();
        }
    }
}
