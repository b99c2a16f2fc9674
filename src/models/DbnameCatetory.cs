/*
 * One entry of a record's db_json list: the name of the database the record belongs to.
 */
namespace file_uploader7.models
{
    class DbnameCatetory
    {
        public string db_name { get; set; }
    }
}
