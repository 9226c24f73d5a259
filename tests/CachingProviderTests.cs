using BelteLin.Caching.Abstractions;
using BelteLin.Caching.CSRedisCore;
using BelteLin.Caching.Internal;
using CSRedis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BelteLin.Caching.CSRedisCore.Tests
{
    /// <summary>
    /// Being a record, Person compares by its field values, so Assert.Equal succeeds on an instance
    /// that was stored and read back.
    /// </summary>
    public record Person(string Name, int Age);

    /// <summary>
    /// 每个任务一个测试，经由 CSRedisCoreCachingProvider 访问 127.0.0.1:6379 上的 Redis
    /// </summary>
    public class CachingProviderTests : IDisposable
    {
        /// <summary>
        /// This matches the defaultDatabase in the Observer connection string, so Observer.Ttl
        /// reads the same database that the provider writes with Db.
        /// </summary>
        private const int Db = 15;
        /// <summary>
        /// A raw client that bypasses the provider and is shared by all test instances. It serves
        /// only as an independent check of TTLs.
        /// </summary>
        private static readonly CSRedisClient Observer = new CSRedisClient("127.0.0.1:6379,defaultDatabase=15");
        private readonly IRedisCachingProvider _provider;
        /// <summary>
        /// Each test instance gets a fresh GUID prefix, so tests don't collide on key names and
        /// cleanup can target just this test's keys by pattern.
        /// </summary>
        private readonly string _p = "test:" + Guid.NewGuid().ToString("N") + ":";

        /// <summary>
        /// The helper is given the server address, and then a provider is created for every test
        /// instance.
        /// </summary>
        public CachingProviderTests()
        {
            CSRedisCoreHelper.Initialization("127.0.0.1:6379");
            _provider = new CSRedisCoreCachingProvider("test");
        }

        public void Dispose()
        {
            // Removes leftovers under this test's prefix in Db, including those of a failed test.
            // Keys written to other databases are not covered by this pattern delete.
            _provider.DeleteKeyPattern(_p + "*", Db);
        }

        #region String and Key
        [Fact]
        public async Task SetThenGet_ReturnsStringsAndObjects()
        {
            var person = new Person("张三", 30);
            _provider.Set(_p + "s", "v1", null, Db);
            _provider.Set(_p + "o", person, TimeSpan.FromSeconds(60), Db);
            await _provider.SetAsync(_p + "sa", "v2", TimeSpan.FromSeconds(60), Db);
            await _provider.SetAsync(_p + "oa", person, null, Db);

            Assert.Equal("v1", _provider.Get(_p + "s", Db));
            Assert.Equal(person, _provider.Get<Person>(_p + "o", Db));
            Assert.Equal("v2", await _provider.GetAsync(_p + "sa", Db));
            Assert.Equal(person, await _provider.GetAsync<Person>(_p + "oa", Db));
            // Redis reports -1 for a key with no expiry, so a null expiry must store the key
            // without a timeout.
            Assert.Equal(-1, Observer.Ttl(_p + "s"));
            // The range tolerates a few seconds passing between the write and this check.
            Assert.InRange(Observer.Ttl(_p + "o"), 55, 60);
        }

        [Fact]
        public async Task Exists_TellsWhetherKeyIsCached()
        {
            _provider.Set(_p + "a", "1", null, Db);
            Assert.True(_provider.Exists(_p + "a", Db));
            Assert.False(await _provider.ExistsAsync(_p + "missing", Db));
        }

        [Fact]
        public async Task SetAllThenGetAll_GivesDefaultForMissingKey()
        {
            _provider.SetAll(new Dictionary<string, int> { [_p + "a"] = 1, [_p + "b"] = 2 }, null, Db);
            _provider.SetAll(new Dictionary<string, int> { [_p + "d"] = 4 }, TimeSpan.FromSeconds(60), Db);
            await _provider.SetAllAsync(new Dictionary<string, int> { [_p + "c"] = 3 }, TimeSpan.FromSeconds(60), Db);
            // Both the sync and async SetAll must apply the expiry to every key they write.
            Assert.InRange(Observer.Ttl(_p + "d"), 55, 60);
            Assert.InRange(Observer.Ttl(_p + "c"), 55, 60);

            // The requested order is a, missing, b. The missing key still appears, holding
            // default(int), so the values come back as 1, 0, 2.
            var all = _provider.GetAll<int>(new[] { _p + "a", _p + "missing", _p + "b" }, Db);
            Assert.Equal(new[] { 1, 0, 2 }, all.Values);
            var allAsync = await _provider.GetAllAsync<string>(new[] { _p + "c", _p + "missing" }, Db);
            Assert.Equal("3", allAsync[_p + "c"]);
            // For a reference type the missing key maps to null rather than being left out.
            Assert.Null(allAsync[_p + "missing"]);
        }

        [Fact]
        public async Task TrySet_WritesOnlyWhenAbsent()
        {
            // TrySet takes the database before the optional expiry, unlike Set, which takes the
            // expiry first. Only the first write to a key succeeds.
            Assert.True(_provider.TrySet(_p + "a", "first", Db));
            Assert.False(_provider.TrySet(_p + "a", "second", Db));
            Assert.False(await _provider.TrySetAsync(_p + "a", "third", Db, TimeSpan.FromSeconds(60)));
            Assert.Equal("first", _provider.Get(_p + "a", Db));
            // A refused TrySetAsync with an expiry must not add a timeout to the existing key, so
            // its TTL stays -1.
            Assert.Equal(-1, Observer.Ttl(_p + "a"));
            Assert.True(_provider.TrySet(_p + "t", "timed", Db, TimeSpan.FromSeconds(60)));
            Assert.True(await _provider.TrySetAsync(_p + "ta", "timed", Db, TimeSpan.FromSeconds(60)));
            Assert.InRange(Observer.Ttl(_p + "t"), 55, 60);
            Assert.InRange(Observer.Ttl(_p + "ta"), 55, 60);
        }

        [Fact]
        public async Task Refresh_ReplacesValue()
        {
            _provider.Set(_p + "a", "old", null, Db);
            _provider.Refresh(_p + "a", "new", Db);
            Assert.Equal("new", _provider.Get(_p + "a", Db));
            await _provider.RefreshAsync(_p + "a", "newer", Db);
            Assert.Equal("newer", _provider.Get(_p + "a", Db));
        }

        [Fact]
        public async Task Del_ReturnsDeletedCount()
        {
            _provider.Set(_p + "a", "1", null, Db);
            _provider.Set(_p + "b", "1", null, Db);
            // A second delete of the same key finds nothing and returns 0.
            Assert.Equal(1, _provider.Del(_p + "a", Db));
            Assert.Equal(0, _provider.Del(_p + "a", Db));
            Assert.Equal(1, await _provider.DelAsync(_p + "b", Db));
        }

        [Fact]
        public async Task DelAll_DropsNullAndEmptyKeys()
        {
            _provider.Set(_p + "a", "1", null, Db);
            _provider.Set(_p + "b", "1", null, Db);
            _provider.Set(_p + "c", "1", null, Db);
            // The null and empty entries are skipped instead of failing, so only a and b count,
            // giving 2.
            Assert.Equal(2, _provider.DelAll(new[] { _p + "a", null, "", _p + "b" }, Db));
            Assert.Equal(1, await _provider.DelAllAsync(new[] { _p + "c", "" }, Db));
            // A list made only of blank entries, or an empty array, yields 0 rather than an
            // exception.
            Assert.Equal(0, _provider.DelAll(new[] { null, "" }, Db));
            Assert.Equal(0, await _provider.DelAllAsync(new string[0], Db));
        }

        [Fact]
        public async Task GetKeys_ListsKeysByPattern()
        {
            _provider.Set(_p + "user:1", "1", null, Db);
            _provider.Set(_p + "user:2", "1", null, Db);
            _provider.Set(_p + "order:1", "1", null, Db);
            var keys = _provider.GetKeys(_p + "user:*", Db);
            // The keys come back in no fixed order, so they are sorted before comparing.
            Assert.Equal(new[] { _p + "user:1", _p + "user:2" }, keys.OrderBy(k => k));
            Assert.Single(await _provider.GetKeysAsync(_p + "order:*", Db));
        }

        [Fact]
        public async Task DeleteKeyPattern_DeletesMatchingKeys()
        {
            _provider.Set(_p + "user:1", "1", null, Db);
            _provider.Set(_p + "user:2", "1", null, Db);
            _provider.Set(_p + "order:1", "1", null, Db);
            Assert.Equal(2, _provider.DeleteKeyPattern(_p + "user:*", Db));
            Assert.Equal(1, await _provider.DeleteKeyPatternAsync(_p + "order:*", Db));
            // Both pattern deletes together must leave nothing under the prefix.
            Assert.Empty(_provider.GetKeys(_p + "*", Db));
        }

        [Fact]
        public async Task Incr_CountsUp()
        {
            // A missing counter starts at 0, so the steps give 0+1=1, then 1+3=4, then 4+2=6.
            Assert.Equal(1, _provider.Incr(_p + "n", 1, Db));
            Assert.Equal(4, _provider.Incr(_p + "n", 3, Db));
            Assert.Equal(6, await _provider.IncrByAsync(_p + "n", 2, Db));
        }

        [Fact]
        public async Task Decr_CountsDown()
        {
            // Decrementing a missing key starts at 0 and gives -1. The string "5" written
            // afterwards is then treated as a number: 5-2=3 and 3-2=1.
            Assert.Equal(-1, _provider.Decr(_p + "n", 1, Db));
            _provider.Set(_p + "n", "5", null, Db);
            Assert.Equal(3, _provider.Decr(_p + "n", 2, Db));
            Assert.Equal(1, await _provider.DecrByAsync(_p + "n", 2, Db));
        }

        [Fact]
        public async Task Expire_GivesKeyTimeout()
        {
            _provider.Set(_p + "a", "1", null, Db);
            _provider.Set(_p + "b", "1", null, Db);
            _provider.Expire(_p + "a", TimeSpan.FromSeconds(100), Db);
            await _provider.ExpireAsync(_p + "b", TimeSpan.FromSeconds(200), Db);
            Assert.InRange(Observer.Ttl(_p + "a"), 95, 100);
            Assert.InRange(Observer.Ttl(_p + "b"), 195, 200);
        }

        [Fact]
        public async Task ExpireByMode_SetsDeadlineForEachMode()
        {
            var modes = new[] { ExpirationMode.Absolute, ExpirationMode.Sliding, ExpirationMode.ForEver, ExpirationMode.Normal };
            foreach (var mode in modes)
            {
                // Concatenating the enum uses its name, so each mode gets distinct keys.
                _provider.Set(_p + mode, "1", null, Db);
                _provider.Set(_p + mode + "async", "1", null, Db);
                _provider.Expire(_p + mode, mode, TimeSpan.FromSeconds(100), Db);
                await _provider.ExpireAsync(_p + mode + "async", mode, TimeSpan.FromSeconds(100), Db);
                // ForEver ignores the 100-second argument and is expected to give 365*24*3600 =
                // 31,536,000 seconds. Every other mode expects 100.
                var expected = mode == ExpirationMode.ForEver ? 365 * 24 * 3600 : 100;
                Assert.InRange(Observer.Ttl(_p + mode), expected - 5, expected);
                Assert.InRange(Observer.Ttl(_p + mode + "async"), expected - 5, expected);
            }
        }

        [Fact]
        public void DbNum_ChoosesDatabase()
        {
            _provider.Set(_p + "a", "15", null, Db);
            // The key was written only to database 15, so database 14 must neither return it nor
            // report it as existing.
            Assert.Null(_provider.Get(_p + "a", 14));
            Assert.False(_provider.Exists(_p + "a", 14));
            Assert.Equal("15", _provider.Get(_p + "a", Db));
        }
        #endregion

        #region Hash
        [Fact]
        public async Task HSetAndHMSet_WriteFields()
        {
            Assert.True(_provider.HSet(_p + "h", "f1", "v1", Db));
            Assert.True(await _provider.HSetAsync(_p + "h", "f2", "v2", Db));
            // HMSet takes an optional expiry that applies to the whole hash key, which the TTL
            // check below confirms. The async call without an expiry leaves TTL -1.
            Assert.True(_provider.HMSet(_p + "hm", new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, Db, TimeSpan.FromSeconds(100)));
            Assert.True(await _provider.HMSetAsync(_p + "hma", new Dictionary<string, string> { ["c"] = "3" }, Db));
            Assert.Equal("v2", _provider.HGet(_p + "h", "f2", Db));
            Assert.Equal("2", _provider.HGet(_p + "hm", "b", Db));
            Assert.Equal("3", _provider.HGet(_p + "hma", "c", Db));
            Assert.InRange(Observer.Ttl(_p + "hm"), 95, 100);
            Assert.Equal(-1, Observer.Ttl(_p + "hma"));
        }

        [Fact]
        public async Task HashReads_ReturnFieldsAndValues()
        {
            var key = _p + "h";
            _provider.HMSet(key, new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, Db);

            Assert.Equal("1", _provider.HGet(key, "a", Db));
            Assert.Equal("2", await _provider.HGetAsync(key, "b", Db));
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, _provider.HGetAll(key, Db));
            Assert.Equal(2, (await _provider.HGetAllAsync(key, Db)).Count);
            // A requested field that is absent still appears in the result, mapped to null.
            var some = _provider.HMGet(key, new[] { "b", "missing" }, Db);
            Assert.Equal("2", some["b"]);
            Assert.Null(some["missing"]);
            Assert.Null((await _provider.HMGetAsync(key, new[] { "missing" }, Db))["missing"]);
            // Field and value lists are sorted before comparing because the hash returns them in
            // no fixed order.
            Assert.Equal(new[] { "a", "b" }, _provider.HKeys(key, Db).OrderBy(x => x));
            Assert.Equal(2, (await _provider.HKeysAsync(key, Db)).Count);
            Assert.Equal(new[] { "1", "2" }, _provider.HVals(key, Db).OrderBy(x => x));
            Assert.Equal(2, (await _provider.HValsAsync(key, Db)).Count);
            Assert.Equal(2, _provider.HLen(key, Db));
            Assert.Equal(2, await _provider.HLenAsync(key, Db));
            Assert.True(_provider.HExists(key, "a", Db));
            Assert.False(await _provider.HExistsAsync(key, "missing", Db));
        }

        [Fact]
        public async Task HIncrBy_CountsFieldUp()
        {
            // An absent field starts at 0: 0+1=1, then 1+5=6. The result is stored as the string
            // "6".
            Assert.Equal(1, _provider.HIncrBy(_p + "h", "n", 1, Db));
            Assert.Equal(6, await _provider.HIncrByAsync(_p + "h", "n", 5, Db));
            Assert.Equal("6", _provider.HGet(_p + "h", "n", Db));
        }

        [Fact]
        public async Task HDel_DeletesFields()
        {
            var key = _p + "h";
            _provider.HMSet(key, new Dictionary<string, string> { ["a"] = "1", ["b"] = "2", ["c"] = "3" }, Db);
            Assert.Equal(2, _provider.HDel(key, new[] { "a", "b" }, Db));
            // Only c still exists, since a was removed by the previous call, so the count is 1.
            Assert.Equal(1, await _provider.HDelAsync(key, new[] { "c", "a" }, Db));
            Assert.Equal(0, _provider.HLen(key, Db));
        }
        #endregion

        #region Lock
        [Fact]
        public async Task TryLock_RunsFirstCallerAndRefusesOthersWhileHeld()
        {
            var key = _p + "lock";
            var refused = 0;
            // The inner TryLock on the same key runs while the outer call holds it. It is refused,
            // bumps refused by 1 and returns null, so ?? yields "outer". The outer refusal action
            // (+10) must not run.
            var result = _provider.TryLock(key, TimeSpan.FromSeconds(30), null, null,
                () => _provider.TryLock(key, null, null, null, () => "inner", () => refused++) ?? "outer", () => refused += 10);
            Assert.Equal("outer", result);

            // Here the inner call is refused as well, so its +100 body never runs and refused
            // becomes 2.
            _provider.TryLock(key, null, null, null,
                () => _provider.TryLock(key, null, null, null, () => { refused += 100; }, () => refused++), () => refused += 10);
            // The refused inner int call returns default 0, so the result is 0+1=1 and refused
            // becomes 3.
            var asyncResult = await _provider.TryLockAsync(key, null, null, null,
                () => _provider.TryLock(key, null, null, null, () => 5, () => refused++) + 1, () => refused += 10);
            Assert.Equal(1, asyncResult);
            // The async inner call is refused too and gives 0, so the result is 0+2=2 and refused
            // becomes 4.
            var taskResult = await _provider.TryLockAsync(key, null, null, null,
                async () => await _provider.TryLockAsync(key, null, null, null, () => Task.FromResult(5), () => refused++) + 2, () => refused += 10);
            Assert.Equal(2, taskResult);

            // 4 means exactly four inner refusals. Any outer refusal would add 10, and any inner
            // body that ran would add 100.
            Assert.Equal(4, refused);
            // The lock key must be gone once every outer call has finished.
            Assert.False(_provider.Exists(key));
        }

        [Fact]
        public async Task TryLock_FreesNameWhenLockFuncThrows()
        {
            var key = _p + "lock";
            // The exception from the locked function propagates out of TryLock, yet the lock key
            // must still be removed.
            Assert.Throws<InvalidOperationException>(() => _provider.TryLock<int>(key, null, null, null, () => throw new InvalidOperationException(), () => { }));
            Assert.False(_provider.Exists(key));
            await Assert.ThrowsAsync<InvalidOperationException>(() => _provider.TryLockAsync<int>(key, null, null, null, () => Task.FromException<int>(new InvalidOperationException()), () => { }));
            Assert.False(_provider.Exists(key));
            // The key was freed after both failures, so the lock can be taken again and its
            // function returns 3.
            Assert.Equal(3, _provider.TryLock(key, null, null, null, () => 3, () => { }));
        }

        [Fact]
        public async Task TryLock_LeavesTheNextHoldersLockWhenItsOwnHasExpired()
        {
            var key = _p + "lock";
            // Two handshakes coordinate the second holder: nextHolds signals that it has taken the
            // lock, and nextMayGo lets it finish.
            var nextHolds = new TaskCompletionSource<bool>();
            var nextMayGo = new TaskCompletionSource<bool>();
            Task<int> next = null;
            await Task.Run(() => _provider.TryLock(key, TimeSpan.FromSeconds(1), null, null, () =>
            {
                // Sleeping 1.5 s outlasts the 1-second lock, so it expires while the first call is
                // still inside its function.
                Thread.Sleep(1500);
                // A second caller takes the lock that has now expired, with 30 s, and keeps it
                // until nextMayGo is completed.
                next = _provider.TryLockAsync(key, TimeSpan.FromSeconds(30), null, null,
                    async () => { nextHolds.SetResult(true); return await nextMayGo.Task ? 2 : 0; }, () => { });
                // The first caller waits up to 5 s until the second really holds the lock, then
                // returns and releases its own lock.
                return nextHolds.Task.Wait(5000);
            }, () => { }));
            var refused = 0;
            // The first caller's release must have left the second holder's key in place, so this
            // attempt is refused and refused becomes 1.
            _provider.TryLock(key, null, null, null, () => { }, () => refused++);
            nextMayGo.SetResult(true);
            // Once released, the second holder's function returns 2, and its own release then
            // removes the key.
            Assert.Equal(2, await next);
            Assert.Equal(1, refused);
            Assert.False(_provider.Exists(key));
        }

        [Fact]
        public void Lock_IsNullWhileHeldAndFreedByDispose()
        {
            var name = _p + "lock";
            // While held, a second Lock on the same name returns null instead of waiting.
            // Disposing the first lock frees the name for the next call.
            var held = _provider.Lock(name, TimeSpan.FromSeconds(10), false);
            Assert.NotNull(held);
            Assert.Null(_provider.Lock(name, TimeSpan.FromSeconds(1), false));
            held.Dispose();
            using (var again = _provider.Lock(name, TimeSpan.FromSeconds(1), false))
            {
                Assert.NotNull(again);
            }
        }
        #endregion

        #region Set
        [Fact]
        public async Task SetMembers_AddCountCheckListRemoveMove()
        {
            var key = _p + "s";
            // SAdd returns the number of members added, here 3.
            Assert.Equal(3, await _provider.SAddAsync(key, Db, "a", "b", "c"));
            Assert.Equal(3, await _provider.SCardAsync(key, Db));
            Assert.True(await _provider.SIsMemberAsync(key, "a", Db));
            Assert.False(await _provider.SIsMemberAsync(key, "z", Db));
            Assert.Equal(new[] { "a", "b", "c" }, (await _provider.SMembersAsync(key, Db)).OrderBy(x => x));
            Assert.Equal(1, await _provider.SRemAsync(key, Db, "a"));
            // Moving b leaves only c in the source set and b in the target set.
            Assert.True(await _provider.SMoveAsync(key, _p + "t", "b", Db));
            Assert.Equal(new[] { "c" }, await _provider.SMembersAsync(key, Db));
            Assert.Equal(new[] { "b" }, await _provider.SMembersAsync<string>(_p + "t", Db));
        }

        [Fact]
        public async Task RandomMembers_PopAndPeek()
        {
            var key = _p + "s";
            await _provider.SAddAsync(key, Db, 1, 2, 3, 4);
            var all = new[] { 1, 2, 3, 4 };
            // Random reads must return one of the stored members without removing any, which the
            // count of 4 below confirms.
            Assert.Contains(await _provider.SRandMemberAsync<int>(key, Db), all);
            Assert.Contains(await _provider.SRandMemberAsync(key, Db), all.Select(x => x.ToString()));
            // Asking for two random members yields two distinct values.
            Assert.Equal(2, (await _provider.SRandMembersAsync(key, 2, Db)).Distinct().Count());
            Assert.Equal(4, await _provider.SCardAsync(key, Db));
            Assert.Contains(await _provider.SPopAsync<int>(key, Db), all);
            // 2L is passed as a count of members, so two are popped. Together with the single pop
            // above, that leaves 4-1-2=1.
            Assert.Equal(2, (await _provider.SPopAsync(key, 2L, Db)).Length);
            Assert.Equal(1, await _provider.SCardAsync(key, Db));
        }

        [Fact]
        public async Task SetAlgebra_DiffInterUnionAndStore()
        {
            string a = _p + "a", b = _p + "b";
            await _provider.SAddAsync(a, Db, "1", "2", "3");
            await _provider.SAddAsync(b, Db, "2", "3", "4");
            // With a={1,2,3} and b={2,3,4}: the difference is {1}, the intersection {2,3} and the
            // union {1,2,3,4}.
            Assert.Equal(new[] { "1" }, await _provider.SDiffAsync(Db, a, b));
            Assert.Equal(new[] { 2, 3 }, (await _provider.SInterAsync<int>(Db, a, b)).OrderBy(x => x));
            Assert.Equal(new[] { "1", "2", "3", "4" }, (await _provider.SUnionAsync(Db, a, b)).OrderBy(x => x));
            // The store variants return the size of the set they write (1, 2 and 4), and the
            // destination holds the result.
            Assert.Equal(1, await _provider.SDiffStoreAsync(_p + "d", Db, a, b));
            Assert.Equal(2, await _provider.SInterStoreAsync(_p + "i", Db, a, b));
            Assert.Equal(4, await _provider.SUnionStoreAsync(_p + "u", Db, a, b));
            Assert.Equal(new[] { "1" }, await _provider.SMembersAsync(_p + "d", Db));
        }
        #endregion

        [Fact]
        public async Task EmptyKeyOrZeroStep_ThrowsArgumentNullException()
        {
            // A whitespace-only key, an empty field and a zero step all raise
            // ArgumentNullException rather than a general argument error.
            Assert.Throws<ArgumentNullException>(() => _provider.Get(" ", Db));
            Assert.Throws<ArgumentNullException>(() => _provider.HGet(_p + "h", "", Db));
            Assert.Throws<ArgumentNullException>(() => _provider.Incr(_p + "n", 0, Db));
            await Assert.ThrowsAsync<ArgumentNullException>(() => _provider.IncrByAsync(_p + "n", 0, Db));
            await Assert.ThrowsAsync<ArgumentNullException>(() => _provider.SCardAsync("", Db));
        }
    }
}
