// Stand-in for Akavache: the app's LocalMachine cache, kept in memory, of objects stored as JSON with the time they were stored.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public static class BlobCache
    {
        public static InMemoryBlobCache LocalMachine { get; } = new InMemoryBlobCache();

        /// <summary>The kind that dates read back from the cache are given.</summary>
        public static DateTimeKind? ForcedDateTimeKind { get; set; }
    }

    public class InMemoryBlobCache
    {
        class Entry
        {
            public string Json;
            public DateTimeOffset Created;
        }

        readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        static JsonSerializerSettings SerializerSettings => new JsonSerializerSettings
        {
            DateTimeZoneHandling = BlobCache.ForcedDateTimeKind == DateTimeKind.Local ? DateTimeZoneHandling.Local
                : BlobCache.ForcedDateTimeKind == DateTimeKind.Utc ? DateTimeZoneHandling.Utc : DateTimeZoneHandling.RoundtripKind
        };

        Entry Find(string key)
        {
            lock (_entries)
                return _entries.TryGetValue(key, out var entry) ? entry : null;
        }

        static T Read<T>(Entry entry) => JsonConvert.DeserializeObject<T>(entry.Json, SerializerSettings);

        void Store<T>(string key, T value)
        {
            var entry = new Entry { Json = JsonConvert.SerializeObject(value, SerializerSettings), Created = DateTimeOffset.Now };
            lock (_entries)
                _entries[key] = entry;
        }

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            Store(key, value);
            return Observable.Return(Unit.Default);
        }

        /// <summary>Fails with KeyNotFoundException when nothing is stored under the key.</summary>
        public IObservable<T> GetObject<T>(string key)
        {
            var entry = Find(key);
            return entry == null
                ? Observable.Throw<T>(new KeyNotFoundException("The given key '" + key + "' was not present in the cache."))
                : Observable.Return(Read<T>(entry));
        }

        /// <summary>Gives the stored value, or fetches, stores and gives one when nothing is stored.</summary>
        public IObservable<T> GetOrFetchObject<T>(string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Create<T>(async observer =>
            {
                var entry = Find(key);
                if (entry != null)
                {
                    observer.OnNext(Read<T>(entry));
                }
                else
                {
                    var fetched = await fetchFunc();
                    Store(key, fetched);
                    observer.OnNext(fetched);
                }
                observer.OnCompleted();
            });
        }

        /// <summary>
        /// Gives the stored value first, then fetches when nothing is stored or when the predicate,
        /// given the time the value was stored, asks for it; the fetched value replaces the stored
        /// one and is given too.
        /// </summary>
        public IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Create<T>(async observer =>
            {
                var entry = Find(key);
                if (entry != null)
                    observer.OnNext(Read<T>(entry));

                if (entry == null || fetchPredicate == null || fetchPredicate(entry.Created))
                {
                    var fetched = await fetchFunc();
                    Store(key, fetched);
                    observer.OnNext(fetched);
                }
                observer.OnCompleted();
            });
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_entries)
                _entries.Remove(key);
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> Invalidate(IEnumerable<string> keys)
        {
            lock (_entries)
                foreach (var key in keys)
                    _entries.Remove(key);
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> InvalidateAll()
        {
            lock (_entries)
                _entries.Clear();
            return Observable.Return(Unit.Default);
        }
    }
}
