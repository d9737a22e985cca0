/*
 * Fetches bytes for a URL and caches them by version in a static in-memory map and, when a cache
 * directory is given, on disk. GetAsync hashes the URL into a subdirectory name, asks
 * TryGetCached, which checks memory and then disk, and only on a miss downloads through one shared
 * HttpClient and hands the bytes to Store. A memory entry is reused only while its version matches
 * the requested one and is dropped otherwise. Each URL's subdirectory holds files named per
 * version.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Common
{
    public class DownloadCache
    {
        /// <summary>
        /// Keyed by URL alone, so two callers using different cache directories still share one
        /// entry per URL.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CacheEntry> MemoryCache = new ConcurrentDictionary<string, CacheEntry>();
        private static readonly HttpClient Client = new HttpClient();

        private static bool TryReadFromDisk(string directory, int version, out byte[] data, bool reserved = true)
        {
            data = null;
            if (!Directory.Exists(directory))
                return false;
            string path = GetVersionFilePath(directory, version);
            if (File.Exists(path))
            {
                data = File.ReadAllBytes(path);
                return true;
            }
            // The URL's directory exists but lacks the requested version's file, so the whole
            // directory, with any older version files, is deleted before the next download is
            // stored.
            Directory.Delete(directory, true);
            return false;
        }

        private static bool TryGetCached(string url, int version, out byte[] data, string directory = null, bool useMemory = true)
        {
            data = null;
            // A stale version is removed so that a later Store for the new version replaces it
            // cleanly.
            if (useMemory && MemoryCache.TryGetValue(url, out CacheEntry entry))
                if (entry.Version == version)
                {
                    data = entry.Data;
                    return true;
                }
                else
                    MemoryCache.TryRemove(url, out CacheEntry removed);
            if (!string.IsNullOrEmpty(directory) && TryReadFromDisk(directory, version, out data))
            {
                // A disk hit also refills memory, so the next call for the same version skips the
                // file read.
                if (useMemory)
                    MemoryCache[url] = new CacheEntry {
                        Version = version,
                        Data = data
                    };
                return true;
            }
            return false;
        }

        private static void Store(byte[] data, string url, int version, string directory, bool useMemory = true)
        {
            if (useMemory)
                MemoryCache[url] = new CacheEntry {
                    Version = version,
                    Data = data
                };
            // A null directory means memory-only caching.
            if (directory == null)
                return;
            // Recreated here because TryReadFromDisk may have just deleted it on a version change.
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllBytes(GetVersionFilePath(directory, version), data);
        }

        private static string GetVersionFilePath(string directory, int version) => Path.Combine(directory, string.Format(a.h.뇥뇞(), version));

        public static async Task<byte[]> GetAsync(string url, int version = 0, string cacheDirectory = null, bool useMemoryCache = true)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(a.h.뇥녽());
            string directory = GetCacheDirectory(cacheDirectory, url);
            if (TryGetCached(url, version, out byte[] cached, directory, useMemoryCache))
                return cached;
            // A download failure propagates to the caller, and nothing is stored.
            byte[] downloaded = await Client.GetByteArrayAsync(url).ConfigureAwait(false);
            Store(downloaded, url, version, directory, useMemoryCache);
            return downloaded;
        }

        /// <summary>
        /// Turns the URL into a fixed 24-character directory name built from its SHA-256 hex text,
        /// so any URL maps to a valid path segment.
        /// </summary>
        private static string HashKey(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    .Replace(a.h.뇥놞(), a.h.놆())
                    .Substring(0, 24);
        }

        /// <summary>
        /// Returns null for no caching, throws when the path names a file, and otherwise ensures
        /// the root exists before returning the per-URL subdirectory.
        /// </summary>
        private static string GetCacheDirectory(string directory, string url)
        {
            if (directory == null)
                return null;
            if (File.Exists(directory))
                throw new IOException(a.h.뇥놋() + directory + a.h.뇥뇤());
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            return Path.Combine(directory, HashKey(url));
        }

        private struct CacheEntry
        {
            public int Version;
            public byte[] Data;
        }
    }
}
