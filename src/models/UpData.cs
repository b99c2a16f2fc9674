/*
 * Describes one field update sent as JSON: the table, field and subfield to set, the new value,
 * and the record ids it applies to.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace file_uploader7.models
{
    class UpData
    {
        /// <summary>
        /// Serialized as base, and defaults to storm when no other value is given.
        /// </summary>
        [JsonProperty("base")]
        public string bbase { get; set; }
        public string table { get; set; }
        public string field { get; set; }
        public string subField { get; set; }
        /// <summary>
        /// Held as object so the string and int constructors serialize val as a JSON string or a
        /// JSON number.
        /// </summary>
        public object val { get; set; }
        public List<int> ids { get; set; }

        public UpData()
        {
            bbase = "storm";
        }

        public UpData(string table, string field, string subField, string val, List<int> ids, string bbase = "storm")
        {
            this.table = table; this.field = field; this.subField = subField; this.val = val; this.ids = ids; this.bbase = bbase;
        }

        public UpData(string table, string field, string subField, int valInt, List<int> ids, string bbase= "storm")
        {
            this.table = table; this.field = field; this.subField = subField; this.val = valInt; this.ids = ids; this.bbase = bbase;
        }
    }
}
