/*
 * Stand-in for the services that file_uploader7 talks to and that can't be had here: the storm
 * table service (tableInUrl, tableOutUrl), the MD5 service (file_md5Url1, addfile_md5) and the
 * sign-in service (userUrl). An HttpListener on 127.0.0.1 answers from a JSON data file that it
 * holds in memory: a clientId and its user, the registered MD5s, and the tables, each a list of
 * records whose *_json columns go out as strings that hold JSON.
 * Start: storm.exe [port] [data file]; the port defaults to the one that App.config's tableInUrl
 * names, the data file to data.json beside the program.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace storm
{
    public class StormServer
    {
        /// <summary>The paths that App.config's file_md5Url1, addfile_md5 and userUrl name.</summary>
        public const string Md5ExistPath = "/file_md5/exist/";
        public const string Md5AddPath = "/file_md5/add/";
        public const string UserPath = "/user";

        private static readonly string[] columns = { "db_json", "source_json", "process_json", "evaluation_json" };
        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();

        public StormServer(string dataFile)
        {
            data = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(dataFile), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        private JObject Tables
        {
            get { return (JObject)data["tables"]; }
        }

        private JArray Md5s
        {
            get { return (JArray)data["md5"]; }
        }

        public void Start(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string answer;
                lock (data)
                {
                    answer = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString, body);
                }
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    answer = "not found";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, NameValueCollection query, string body)
        {
            switch (path)
            {
                case "/storm/text":
                    return "yes";
                case "/m/storm/all":
                    return new JArray(Tables.Properties().Select(t => new JObject { { "table_name", t.Name }, { "table_rows", t.Value.Count() } })).ToString(Formatting.None);
                case "/storm/upload/search":
                    return Search(query);
                case "/storm/update":
                    return Update(body);
                case UserPath:
                    return SignIn(query);
            }
            if (path.StartsWith(Md5ExistPath))
            {
                string md5 = path.Substring(Md5ExistPath.Length);
                bool exist = Md5s.Values<string>().Contains(md5);
                return new JObject { { "Md5", md5 }, { "Exist", exist }, { "Msg", exist ? "file_md5已登记" : "file_md5未登记" } }.ToString(Formatting.None);
            }
            if (path.StartsWith(Md5AddPath))
            {
                string md5 = path.Substring(Md5AddPath.Length);
                if (Md5s.Values<string>().Contains(md5))
                    return Message("file_md5已存在：" + md5);
                Md5s.Add(md5);
                return "null";
            }
            return null;
        }

        private string Search(NameValueCollection query)
        {
            var records = Tables[query["table"] ?? ""] as JArray;
            if (records == null)
                return "[]";
            return new JArray(records.Where(r => Matches(r, query)).Select(r =>
            {
                var row = new JObject { { "id", r["id"] } };
                foreach (string column in columns)
                    row[column] = r[column].ToString(Formatting.None);
                return row;
            })).ToString(Formatting.None);
        }

        private static bool Matches(JToken record, NameValueCollection query)
        {
            string conditionName = query["condition_name"];
            if (conditionName != null && !columns.SelectMany(c => ((JContainer)record[c]).DescendantsAndSelf()).OfType<JProperty>()
                .Any(p => p.Name == conditionName && Text(p.Value) == query["condition_value"]))
                return false;
            string statusName = query["status_name"];
            if (statusName != null && Text(record["process_json"][statusName]) != query["status_value"])
                return false;
            Func<DateTime> day = () => DateTime.Parse((string)record["process_json"]["cb_time"], CultureInfo.InvariantCulture).Date;
            return (query["start_date"] == null || day() >= Date(query["start_date"]))
                && (query["end_date"] == null || day() <= Date(query["end_date"]));
        }

        private static string Text(JToken token)
        {
            var value = token as JValue;
            return value == null ? null : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
        }

        private static DateTime Date(string yyyyMMdd)
        {
            return DateTime.ParseExact(yyyyMMdd, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private string Update(string body)
        {
            try
            {
                var up = JObject.Parse(body);
                var records = Tables[(string)up["table"]] as JArray;
                if (records == null)
                    return Message("表不存在：" + up["table"]);
                var missing = new JArray();
                foreach (int id in up["ids"].Values<int>())
                {
                    var record = records.FirstOrDefault(r => (int)r["id"] == id);
                    if (record == null)
                        missing.Add(new JObject { { "id", id }, { "message", "记录不存在" } });
                    else
                        record[(string)up["field"]][(string)up["subField"]] = up["val"];
                }
                return missing.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return Message("无法读取请求：" + ex.Message);
            }
        }

        private string SignIn(NameValueCollection query)
        {
            if (query["clientId"] != (string)data["clientId"])
                return new JObject { { "success", false }, { "message", "clientId无效，拒绝登录" } }.ToString(Formatting.None);
            var user = (JObject)data["user"].DeepClone();
            user["success"] = true;
            user["ip"] = query["ip"];
            return user.ToString(Formatting.None);
        }

        private static string Message(string message)
        {
            return new JObject { { "message", message } }.ToString(Formatting.None);
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : new Uri(ConfigurationManager.AppSettings["tableInUrl"]).Port;
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            new StormServer(dataFile).Start(port);
            Console.WriteLine("storm: http://127.0.0.1:" + port + "/ " + dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
