using System;
using System.Configuration;
using System.Text.RegularExpressions;

namespace EvreTix.Common
{
    public static class DataConverter
    {
        /// <summary>The whole number in "input"; 0 for null, empty, not a number or out of range.</summary>
        public static int CLng(object input)
        {
            double d = CDouble(input);
            return d > int.MaxValue || d < int.MinValue ? 0 : (int)Math.Round(d);
        }
        /// <summary>The number in "input"; 0 for null, empty or not a number.</summary>
        public static double CDouble(object input)
        {
            double d;
            return double.TryParse(Convert.ToString(input), out d) ? d : 0;
        }
    }
    public static class DataSecurity
    {
        /// <summary>The text without the characters that are unsafe in SQL or HTML.</summary>
        public static string FilterBadChar(string input)
        {
            return Regex.Replace(input ?? "", @"['""<>;&%\\]|--", "");
        }
    }
}

namespace EvreTix.Components
{
    /// <summary>The site's settings, read from web.config's appSettings.</summary>
    public static class SiteConfig
    {
        public static class DeliverConfig
        {
            public static string City { get { return ConfigurationManager.AppSettings["City"]; } }
        }
        public static class UserConfig
        {
            public static double MoneyExchangeDummyPurseByMoney { get { return EvreTix.Common.DataConverter.CDouble(ConfigurationManager.AppSettings["MoneyExchangeDummyPurseByMoney"]); } }
            public static double MoneyExchangeDummyPurseByDummyPurse { get { return EvreTix.Common.DataConverter.CDouble(ConfigurationManager.AppSettings["MoneyExchangeDummyPurseByDummyPurse"]); } }
        }
    }
}
