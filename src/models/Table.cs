/*
 * Pairs a table name with its row count.
 */
namespace file_uploader7.models
{
    class Table
    {
        public string table_name { get; set; }
        public int table_rows { get; set; }
    }
}
