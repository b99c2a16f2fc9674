/*
 * The filters of one search: the table, an optional condition (a field name and its value), an
 * optional status (a process_json field and its value) and optional dates as yyyy-MM-dd.
 */
namespace file_uploader7.models
{
    class AcquireData
    {
        public string dataTable { get; set; }
        public Condition condition { get; set; }
        public DataStatus dataStatus { get; set; }
        public string dateFrom { get; set; }
        public string dateTo { get; set; }
    }

    class Condition
    {
        public string conditionName { get; set; }
        public string conditionValue { get; set; }
    }

    class DataStatus
    {
        public string statusName { get; set; }
        public string statusValue { get; set; }
    }
}
