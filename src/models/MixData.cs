/*
 * Holds one record's fields in a single object: the Source and Process fields together with id,
 * db_name and the pages and words counts.
 */
using System;

namespace file_uploader7.models
{
    class MixData
    {
        public int id { get; set; }
        public string db_name { get; set; }
        public string local_path { get; set; }
        public DateTime cb_time { get; set; }
        public string ref_domain { get; set; }
        public string dl_status { get; set; }
        public string file_md5 { get; set; }
        public int pages { get; set; }
        public int words { get; set; }
        public int file_size { get; set; }
    }
}
