using System.Globalization;
using RSG;

namespace Utils
{
    public class CountryDetector : PersistentSingleton<CountryDetector>
    {
        /// <summary>
        /// The machine's two-letter region, or "INT" when it is unknown.
        /// </summary>
        public IPromise<string> GetCountryCode(bool forceUpdate)
        {
            var region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            return Promise<string>.Resolved(region.Length == 2 && region != "IV" ? region : "INT");
        }
    }
}
