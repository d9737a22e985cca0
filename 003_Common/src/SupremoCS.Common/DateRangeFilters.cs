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

        private static readonly List<string> list;

        public static bool IsValid(string value) => list.Contains(value);

        static DateRangeFilters()
        {
            List<string> temp = new List<string>();
            temp.Add(a.h.녳());
            temp.Add(a.h.뇚());
            temp.Add(a.h.놙());
            list = temp;
        }
    }
}
