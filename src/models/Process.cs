/*
 * Holds a record's download status and its cb_time timestamp.
 */
using System;

namespace file_uploader7.models
{
    class Process
    {
        public string dl_status { get; set; }
        public DateTime cb_time { get; set; }
    }
}
