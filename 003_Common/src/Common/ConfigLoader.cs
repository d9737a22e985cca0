/*
 * Loads the product configuration once from a JSON file and keeps it for the life of the process,
 * and rates a key and expiry as unlimited, valid or expired. Current builds the configuration
 * lazily under a lock. Load never lets an exception escape: a missing or unreadable file, a null
 * result or a past expiry all yield a fresh default configuration that is not marked loaded.
 * KeyValidity is independent of the loader and reads only the key text and expiry it is given.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Common
{
    public class ConfigLoader
    {
        /// <summary>
        /// Resolved once when the class is first used; every later load reads this same path.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(a.h.뇥뇂(), a.h.뇥놮());
        private static readonly object SyncRoot = new object();
        private static ProductConfiguration current;

        public static ProductConfiguration Current
        {
            get
            {
                // The fast path skips the lock once a configuration exists. The second null check
                // inside the lock makes sure only one caller runs Load when several arrive
                // together.
                if (current != null)
                    return current;
                lock (SyncRoot)
                    if (current == null)
                        current = Load();
                return current;
            }
        }

        private static ProductConfiguration Load()
        {
            // Starts as a default so that a failure before deserialization still leaves an object
            // to return.
            ProductConfiguration config = new ProductConfiguration();
            try
            {
                Console.WriteLine(a.h.뇥놁() + ConfigPath);
                config = JsonConvert.DeserializeObject<ProductConfiguration>(File.ReadAllText(ConfigPath));
                if (config == null)
                    throw new ApplicationException(a.h.뇥뇃());
                // An expiry earlier than the current UTC time counts as a failed load, so the
                // caller gets the default configuration instead.
                if (config.Expiry < DateTime.UtcNow)
                    throw new ApplicationException(a.h.뇥놂());
                // Reached only when the file parsed and has not expired; every failure path skips
                // it.
                config.MarkLoaded();
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.h.뇥놲(), (object) ConfigPath);
                Console.WriteLine(ex.Message);
                // Replaces any half-read or expired object, so a rejected file never becomes
                // Current.
                config = new ProductConfiguration();
            }
            return config;
        }
    }
    public static class KeyValidity
    {
        public static bool HasUnlimitedPrefix(string key) => key != null && (key.StartsWith(a.h.뇥놹()) || key.StartsWith(a.h.뇥녲()));

        /// <summary>
        /// Both conditions are needed: a key with the prefix but a real expiry is not unlimited,
        /// and neither is a MinValue expiry without the prefix.
        /// </summary>
        public static bool IsUnlimited(string key, DateTime expiry)
        {
            if (HasUnlimitedPrefix(key))
                return expiry == DateTime.MinValue;
            return false;
        }

        public static KeyStatus GetStatus(string key, DateTime expiry)
        {
            if (IsUnlimited(key, expiry))
                return new KeyStatus {
                    IsUnlimited = true
                };
            // An expiry equal to or before now falls through to expired. DaysLeft compares
            // calendar dates, not elapsed time: now late on one day and an expiry early two days
            // later gives 2 although fewer than 48 hours remain.
            if (expiry > DateTime.UtcNow)
                return new KeyStatus {
                    IsValid = true,
                    DaysLeft = (int) (expiry.Date - DateTime.UtcNow.Date).TotalDays
                };
            return new KeyStatus {
                IsExpired = true
            };
        }
    }
}
