/*
 * Runs a short demonstration against a Redis server. It stores the connection string in the
 * helper, builds a provider named "example", then writes and reads a string, a hash and a counter
 * through the IRedisCachingProvider interface, printing each result to the console. At the end it
 * deletes all three keys.
 */
using BelteLin.Caching.Abstractions;
using BelteLin.Caching.CSRedisCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteLin.Caching.CSRedisCore.Example
{
    /// <summary>
    /// 示例：初始化CSRedisCoreHelper，创建驱动并调用
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 入口，第一个参数为Redis连接字符串，默认127.0.0.1:6379
        /// </summary>
        public static void Main(string[] args)
        {
            // Only the first argument is read; any further arguments are ignored, and with no
            // arguments the local default port is used.
            var connectionString = args.Length > 0 ? args[0] : "127.0.0.1:6379";
            CSRedisCoreHelper.Initialization(connectionString);
            IRedisCachingProvider provider = new CSRedisCoreCachingProvider("example");

            // The one-minute expiration means the greeting disappears on its own if the program
            // stops before the DelAll call below.
            provider.Set("example:greeting", "你好，Redis", TimeSpan.FromMinutes(1));
            Console.WriteLine("Get example:greeting = " + provider.Get("example:greeting"));

            provider.HMSet("example:user", new Dictionary<string, string> { ["name"] = "张三", ["city"] = "北京" });
            var user = provider.HGetAll("example:user");
            Console.WriteLine("HGetAll example:user = " + string.Join(", ", user.Select(x => x.Key + "=" + x.Value)));

            // Incr is called without an increment, so the interface default of 1 applies, and the
            // printed value is the counter after the increase.
            Console.WriteLine("Incr example:counter = " + provider.Incr("example:counter"));

            // All three demonstration keys are removed in one call, and the printed number is
            // whatever DelAll returns for them.
            var deleted = provider.DelAll(new[] { "example:greeting", "example:user", "example:counter" });
            Console.WriteLine("DelAll deleted " + deleted + " keys");
        }
    }
}
