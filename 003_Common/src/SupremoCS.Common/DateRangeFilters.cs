/*
 * Checks date-range filter names against a list that the static constructor builds once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SupremoCS.Common
{
    public static class DateRangeFilters
    {
        public const string last7days = "last7days";
        public const string last30days = "last30days";
        public const string custom = "custom";

        private static readonly List<string> filters;

        /// <summary>
        /// Matches the whole string exactly and case-sensitively, so "Last7Days" returns false.
        /// </summary>
        public static bool IsValid(string value) => filters.Contains(value);

        static DateRangeFilters()
        {
            // Runs before the first call to IsValid and fills the list from three a.h calls.
            filters = new List<string> { a.h.녳(), a.h.뇚(), a.h.놙() };
        }
    }
}
