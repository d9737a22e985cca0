using System;

namespace a
{
    /// <summary>
    /// String table of the Common assembly.
    /// </summary>
    internal static class h
    {
        internal static string 놆() => "";
        internal static string 녳() => global::SupremoCS.Common.DateRangeFilters.last7days;
        internal static string 뇚() => global::SupremoCS.Common.DateRangeFilters.last30days;
        internal static string 놙() => global::SupremoCS.Common.DateRangeFilters.custom;
        internal static string 뇥놎() => "x2";
        internal static string 뇥놞() => "-";
        internal static string 뇥뇞() => "{0}.cache";
        internal static string 뇥녽() => "url";
        internal static string 뇥놋() => "The cache directory ";
        internal static string 뇥뇤() => " is a file.";
        internal static string 뇥녷() => "No secret key is set to validate the signature.";
        internal static string 뇥뇂() => AppContext.BaseDirectory;
        internal static string 뇥놮() => "product.json";
        internal static string 뇥놁() => "Loading the product configuration from ";
        internal static string 뇥뇃() => "The product configuration is empty.";
        internal static string 뇥놂() => "The product configuration has expired.";
        internal static string 뇥놲() => "Cannot load the product configuration {0}, the default one is used.";
        internal static string 뇥놹() => "UNL-";
        internal static string 뇥녲() => "UNLIMITED-";
    }
}
