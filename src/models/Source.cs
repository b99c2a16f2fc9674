/*
 * Holds a file's local path, source domain, MD5 hash and size.
 */
namespace file_uploader7.models
{
    class Source
    {
        public string local_path { get; set; }
        public string ref_domain { get; set; }
        public string file_md5 { get; set; }
        public int file_size { get; set; }
    }
}
