/*
 * A record's evaluation_json: the page and word counts of its file.
 */
namespace file_uploader7.models
{
    class Evaluation_json
    {
        public int pages { get; set; }
        public int words { get; set; }
    }
}
