/*
 * Holds the program's shared static state: service URLs and the file-server location read from the
 * appSettings section when the class is first used, JSON field names used in update requests,
 * status-code description tables, list-view column positions and the per-load data lists. HForm
 * reads and rewrites these fields directly. SetBaseUrl replaces tableUrl, ListviewLoad clears and
 * refills idFile_md5Dic and mixDataList, and Exit serializes endSaveData to endSavePath.
 */
using file_uploader7.models;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Timers;
using System.Windows.Forms;

namespace file_uploader7.define
{
    class Vars
    {
        /// <summary>
        /// Every member is static, so an instance made here carries no state of its own.
        /// </summary>
        public Vars()
        {
        }
        /// <summary>
        /// Each appSettings lookup runs once, during static initialization; a key missing from the
        /// config file leaves its field null rather than throwing.
        /// </summary>
        public static string clientId = ConfigurationManager.AppSettings["clientId"];


        /// <summary>
        /// 获取用户url
        /// </summary>
        public static string userUrl = ConfigurationManager.AppSettings["userUrl"];
        /// <summary>
        /// mac地址url
        /// </summary>
        public static string macUrl = ConfigurationManager.AppSettings["macUrl"];
        /// <summary>
        /// 外网访问
        /// </summary>
        public static string tableOutUrl = ConfigurationManager.AppSettings["tableOutUrl"];
        /// <summary>
        /// 内网访问
        /// </summary>
        public static string tableInUrl = ConfigurationManager.AppSettings["tableInUrl"];
        /// <summary>
        /// 表访问地址，默认是内网的
        /// </summary>
        public static string tableUrl = Vars.tableInUrl;
        /// <summary>
        /// 检查file_md5是否已经存在
        /// </summary>
        public static string file_md5Url1 = ConfigurationManager.AppSettings["file_md5Url1"];

        /// <summary>
        /// AddFile_md5Result appends the md5 text directly to this value, so the configured string
        /// must end exactly where the hash belongs.
        /// </summary>
        public static string addFile_md5 = ConfigurationManager.AppSettings["addfile_md5"];

        /// <summary>
        /// 获取用户名
        /// </summary>
        public static User user = null;

        public static string localIp = null;
        /// <summary>
        /// 文件转移服务器IP
        /// </summary>
        public static string serverip = ConfigurationManager.AppSettings["serverip"];
        /// <summary>
        /// 文件转移服务器路径
        /// </summary>
        public static string serverPath = @"\\" + serverip + @"\cb";

        /// <summary>
        /// This is a relative path, so Exit writes endSave.txt into the process's current working
        /// directory, which need not be the executable's folder.
        /// </summary>
        public static string endSavePath = @"endSave.txt";
        /// <summary>
        /// Starts as an empty instance so Exit can serialize it even if nothing has filled it.
        /// </summary>
        public static EndSaveData endSaveData = new EndSaveData();

        public static KeyValuePair<string, string> serverUserPwd = new KeyValuePair<string, string>(null, null);//为ftp存储，备用

        /// <summary>
        /// The S-prefixed strings are JSON field and subfield names sent in update requests;
        /// AlterPagesWordsFile_size, for instance, pairs Sevaluation_json with Spages or Swords,
        /// and Ssource_json with Sfile_size.
        /// </summary>
        public static string Scb_status = "cb_status";
        public static string Sdl_status = "dl_status";
        public static string Szr_status = "zr_status";

        public static string Sdb_name = "db_name";
        public static string Sref_domain = "ref_domain";
        public static string Stime = "time";
        public static string Sprocess_json = "process_json";
        public static string Ssource_json = "source_json";
        public static string Slocal_path = "local_path";
        public static string Sremote_path = "remote_path";
        public static string Sfile_md5 = "file_md5";
        public static string Sevaluation_json = "evaluation_json";
        public static string Spages = "pages";
        public static string Swords = "words";
        public static string Sfile_size = "file_size";

        /// <summary>
        /// 挂载的服务器文件夹连接对象
        /// </summary>
        public static DirectoryInfo serverConnectionDire = null;

        /// <summary>
        /// ListviewLoad fills this with one key per record id, mapped to that record's file_md5
        /// from source_json, or null when source_json did not parse.
        /// </summary>
        public static Dictionary<int, string> idFile_md5Dic = new Dictionary<int, string>();

        /// <summary>
        /// The codes are not contiguous (3, 5 to 7 and 10 to 15 are absent), so indexing with an
        /// unlisted code throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> dl_statusDic = new Dictionary<int, string>
        {
            { 0, "不下载" },
            { 1,"可以下载,等待下载工具自动下载"},
            { 2,"正在下载"},
            { 4,"下载错误"},
            { 8, "下载完成" },
            { 9, "文件在服务器已经存在" },
            { 16, "质检完成,已上传到服务器" }
        };
        /// <summary>
        /// Only 0, 1, 4, 8 and 16 resolve; any other cb_status code is not a key.
        /// </summary>
        public static Dictionary<int, string> cb_statusDic = new Dictionary<int, string>()
        {
            { 0, "这条数据需要删除" },
            { 1, "采集到之后默认状态" },
            { 4, "字段都填好,等待质检" },
            { 8, "质检到错误,需要返工修改" },
            { 16, "质检完成,可以著录了" }

        };
        public static Dictionary<int, string> zr_statusDic = new Dictionary<int, string>
        {
            { 1, "已注入" },
            { 2, "已提交检查" }
        };

        /// <summary>
        /// Keys come from the first two characters of each dictionary's name: nameof(dl_statusDic)
        /// is "dl_statusDic", so the key is "dl" mapped to "dl_status"; likewise "cb" maps to
        /// "cb_status" and "zr" to "zr_status".
        /// </summary>
        public static Dictionary<string, string> statusDic = new Dictionary<string, string>
        {
            { nameof(dl_statusDic).Substring(0, 2), Sdl_status},
            { nameof(cb_statusDic).Substring(0, 2), Scb_status},
            { nameof(zr_statusDic).Substring(0, 2), Szr_status}
        };

        /// <summary>
        /// ListviewLoad writes noStr into the second cell of every row it builds.
        /// </summary>
        public static string yesStr = "yes";
        public static string noStr = "no";

        /// <summary>
        /// All column positions start at -1, the same value GetStColumnIndex returns when no header
        /// matches, so -1 means the column has not been resolved.
        /// </summary>
        public static int idColumnIndex = -1;
        public static int selectedStatusColumnIndex = -1;
        public static int categoryColumnIndex = -1;
        public static int fileLocationColumnIndex = -1;
        public static int statusColumnIndex = -1;
        public static int cbTimeColumnIndex = -1;
        public static int sourceUrlColumnIndex = -1;
        public static int uploadResultColumnIndex = -1;

        /// <summary>
        /// After ListviewLoad this runs parallel to Form1.lviList: both are appended in the same
        /// loop, so index i in one belongs to index i in the other.
        /// </summary>
        public static List<MixData> mixDataList = new List<MixData>();

    }

}
