/*
 * Carries an MD5 hash string, whether it exists, and a message.
 */
using System;

namespace file_uploader7.models
{
    class File_md5
    {
        public String Md5 { get; set; }
        public bool  Exist { get; set; }
        public string Msg { get; set; }
    }
}
