/*
 * Wraps a sequence of Provider records in one property, which is null until set.
 */
using System.Collections.Generic;

namespace Common.Types
{
    public class ProviderList
    {
        public IEnumerable<Provider> Providers { get => _providers; set => _providers = value; }

        private IEnumerable<Provider> _providers;
    }
}
