/*
 * One record as the table service's search returns it: its id and its four JSON columns, each a
 * string that holds JSON.
 */
namespace file_uploader7.models
{
    class AllData
    {
        public int id { get; set; }
        public string db_json { get; set; }
        public string source_json { get; set; }
        public string process_json { get; set; }
        public string evaluation_json { get; set; }
    }
}
