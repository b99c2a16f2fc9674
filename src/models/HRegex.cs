/*
 * Extracts the text between rec_cb_ and the last underscore followed by four digits, so
 * rec_cb_ab_cd_1234 gives ab_cd; a name that does not match gives an empty string.
 */
using System.Text.RegularExpressions;

namespace file_uploader7.models
{
    class HRegex
    {
        private Regex tableShortNameRegex = new Regex(@"(rec_cb_){1}(?<tableShortName>.*)(_\d{4}){1}");

        public string GetShortName(string tableName)
        {
            return tableShortNameRegex.Match(tableName).Groups["tableShortName"].Value;
        }
    }
}
