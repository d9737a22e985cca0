/*
 * Freshdesk on/off flag with a domain and an API key, which start empty rather than null.
 */
using System;

namespace SupremoCS.Common
{
    public class FreshdeskSettings
    {
        public bool IsFreshdeskEnabled { get; set; }
        public string FreshdeskDomainName { get; set; } = String.Empty;
        public string FreshdeskApiKey { get; set; } = String.Empty;
    }
}
