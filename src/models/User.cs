/*
 * Holds one user's id, nickname, role, shortName, token, ip and icon, together with a success
 * flag, message, grantType and product, in one object.
 */
namespace file_uploader7.models
{
    class User
    {
        public string user_id { get; set; }
        public string nickname { get; set; }
        public int role { get; set; }
        public string shortName { get; set; }
        public string oid { get; set; }
        public string token { get; set; }
        public string ip { get; set; }
        public string icon { get; set; }
        public string message { get; set; }
        public string grantType { get; set; }
        public bool success { get; set; }
        public string product { get; set; }
    }
}
