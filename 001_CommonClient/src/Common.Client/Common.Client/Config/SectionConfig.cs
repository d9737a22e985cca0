using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Common.Client.Config
{
    public class SectionConfig
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Name { get; set; }

        public List<KeyValuePair<string, string>> SharerInfoSectionParam { get; set; }

        public int GetMaxKeyLength()
        {
            return SharerInfoSectionParam.Select(param => param.Key.Length).DefaultIfEmpty(0).Max();
        }
    }
}
