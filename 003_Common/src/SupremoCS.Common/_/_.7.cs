using System;

namespace 놆
{
    public class FreshdeskSettings
    {
        public bool IsFreshdeskEnabled { get; set; }
        public string FreshdeskDomainName { get; set; } = String.Empty;
        public string FreshdeskApiKey { get; set; } = String.Empty;
    }
}
