/*
 * Gathers the form's helper routines: HTTP GET and POST wrappers, record search and update calls
 * against the table service, list-view loading, file hashing, string encryption, and small file
 * and UI utilities. Most server calls go through GetResult or Post, which return the response
 * text, or an error message or empty string, instead of throwing, and callers judge success by
 * parsing that text. Records flow from GetAllData, which queries the search endpoint, into
 * ListviewLoad, which parses each record's JSON columns into MixData objects and rows kept in Vars
 * and Form1 for a virtual ListView. Updates pass from AlterDataValue through UpdatasubField, which
 * logs failures into Form1.sbError. Every table call builds on Vars.tableUrl, which starts as the
 * intranet address and is switched only by SetBaseUrl.
 */
using file_uploader7.define;
using file_uploader7.models;
using iTextSharp.text.exceptions;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace file_uploader7.handlers
{
    /// <summary>
    /// The class has no fields, so instances are interchangeable; only ShowListboxDown and Exit are
    /// static.
    /// </summary>
    class HForm
    {

        #region 获取mac地址

        /// <summary>
        /// 获取MAC地址
        /// </summary>
        /// <returns></returns>
        public string GetMac()
        {
            string mac = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            // Each IP-enabled adapter overwrites mac, so the result is the last such adapter WMI
            // enumerates, or an empty string when none is enabled.
            foreach (ManagementObject mo in moc)
            {
                if (mo["IPEnabled"].ToString() == "True")
                {
                    mac = mo["MacAddress"].ToString();
                }
            }
            return mac;
        }
        #endregion


        #region //get json数据
        /// <summary>
        /// 出参方法，根据URL获取其中的CODE，值和ERRMSG
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetResult(string url)
        {
            string strresult = string.Empty;
            //创建get请求
            Uri uri = new Uri(url);//请求转化Uri
            // The Uri above is built outside the try, so a malformed url throws to the caller
            // instead of being turned into a message.
            HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
            request.Timeout = 60 * 1000;
            request.Method = "get";//请求头方法
            try
            {
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    strresult = reader.ReadToEnd();
                }

            }
            catch (Exception ex)
            {
                // Any failure inside the try, including DNS errors, timeouts and HTTP error
                // statuses, returns the exception message where the body would be; GetTable and
                // GetAllData show that text when it fails to parse as JSON.
                strresult = ex.Message;
            }

            return strresult;
        }
        #endregion
        #region

        /// <summary>
        /// 入参，根据URl和data查询结果
        /// </summary>
        /// <param name="postdata"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public string Post(string postdata, string url)
        {
            string strresult = string.Empty;
            HttpWebRequest request;
            try
            {
                // A URL that WebRequest cannot create yields an empty string, not an exception
                // message as in GetResult.
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            catch
            {
                return "";
            }
            request.Method = "POST";
            request.ContentType = "application/json";
            // ContentLength counts UTF-8 bytes, not characters: a three-character Chinese string
            // is 9 bytes. It has to be set before the request stream is opened.
            byte[] postdatabyte = Encoding.UTF8.GetBytes(postdata);
            request.ContentLength = postdatabyte.Length;
            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabyte, 0, postdatabyte.Length);
                    stream.Close();
                }
            }
            catch
            {
                // A failed connection or a failed write also yields an empty string.
                return "";
            }


            try
            {

                // Only WebException is caught below; any other exception raised while reading
                // propagates to the caller.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                //读取
                Stream stream = response.GetResponseStream();
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    strresult = sr.ReadToEnd();
                }

            }
            catch (WebException ex)
            {
                // For HTTP error statuses the server's error body is read and returned like a
                // normal reply, which is what lets UpdatasubField parse error messages from it;
                // with no response, for example on a timeout, the exception message is returned.
                var response = ex.Response as HttpWebResponse;
                if (response == null)
                    return ex.Message;

                using (response)
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8, false))
                {
                    strresult = sr.ReadToEnd();
                }
            }
            return strresult;
        }
        #endregion


        #region 判断对象是否全部为空
        /// <summary>
        /// 判断对象是否全部为空
        /// </summary>
        public bool IsAllNull(object ob)
        {
            bool isallnull = true;
            if (ob == null)
                isallnull = true;
            else
            {
                // Only properties are checked and fields are ignored. A value-type property such
                // as an int is never null, so any object that exposes one returns false.
                PropertyInfo[] oProperty = ob.GetType().GetProperties();
                foreach (PropertyInfo ps in oProperty)
                {
                    object val = ps.GetValue(ob, null);
                    if (val != null)
                    {
                        isallnull = false;
                        break;
                    }
                }
            }
            return isallnull;
        }
        #endregion
        public string GetIp()
        {
            var ip = string.Empty;
            // Keeps the last IPv4 (InterNetwork) address in the host's list, or an empty string
            // when the host has none.
            foreach (IPAddress i in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (i.AddressFamily.ToString() == "InterNetwork")
                {
                    ip = i.ToString();
                }
            }
            return ip;
        }
        #region 加载表

        public void GetTable(string shortName, ComboBox cb)
        {
            // The placeholder sits at index 0, so the SelectedIndex = 0 at the end always has an
            // item, even when the request fails.
            cb.Items.Clear();
            cb.Items.Add("请选择");

            // On a failed request GetResult returns the error message, which fails deserialization
            // and is shown in the message box.
            string content = GetResult(Vars.tableUrl + "/m/storm/all");
            List<Table> tableList = null;
            try
            {
                tableList = JsonConvert.DeserializeObject<List<Table>>(content);
            }
            catch
            {
                MessageBox.Show(content);
            }


            if (tableList != null)
            {
                tableList.ForEach(x =>
                {
                    // Keeps only tables whose short name, as HRegex.GetShortName derives it from
                    // table_name, equals the requested one.
                    string shortName2 = new HRegex().GetShortName(x.table_name);

                    if (shortName == shortName2)
                    {
                        cb.Items.Add(x.table_name);
                    }
                });
            }
            //为下拉框选择第一项
            cb.SelectedIndex = 0;
        }
        #endregion

        #region 修改记录表字段的值
        public bool UpdatasubField(UpData updata)
        {
            // A null update counts as a failure, and no request is sent.
            if (updata == null)
            {
                return false;
            }

            JsonSerializerSettings jsonSetting = new JsonSerializerSettings();
            // Properties that are null or hold their type's default value are left out of the
            // JSON, so unset UpData members are not sent.
            jsonSetting.NullValueHandling = NullValueHandling.Ignore;
            jsonSetting.DefaultValueHandling = DefaultValueHandling.Ignore;
            string postdata = JsonConvert.SerializeObject(updata, jsonSetting);
            string url = Vars.tableUrl + "/storm/update";
            string strresult = Post(postdata, url);

            // The service signals success with an empty JSON array. Any other text, including the
            // empty string from a failed Post, is treated as failure.
            if (strresult == "[]")
            {
                return true;
            }
            string idsText = updata.ids == null ? "" : string.Join(",", updata.ids);
            try
            {
                // Error replies come in two shapes. The first is a list whose first element
                // carries message; an empty list makes list[0] throw, which falls through to the
                // single-object shape below.
                List<Error1Update> list = JsonConvert.DeserializeObject<List<Error1Update>>(strresult);
                if (!string.IsNullOrEmpty(list[0].message))
                    Form1.sbError.AppendLine(idsText + ":" + list[0].message);
            }
            catch
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<Error2Update>(strresult);
                    if (!string.IsNullOrEmpty(result.message))
                        Form1.sbError.AppendLine(idsText + ":" + result.message);
                }
                catch
                {
                }
            }

            // Returns false whether or not a message could be extracted; a reply that fits neither
            // shape is dropped without a log line.
            return false;
        }
        #endregion

        #region txt写入错误信息
        ///////////////////////////////////////////////////////////////////////
        //txt写入错误信息
        ///////////////////////////////////////////////////////////////////////
        public void WriteError(string errorInfo)
        {

            string path = Application.StartupPath + @"\error.txt";
            // The file lives in the executable's folder. The first branch creates it, and the
            // second appends through File.AppendText, which writes UTF-8. Both end each entry with
            // a newline.
            if (!File.Exists(path))
            {
                FileStream fs = new FileStream(path, FileMode.Create);
                byte[] data = System.Text.Encoding.UTF8.GetBytes(errorInfo + Environment.NewLine);
                fs.Write(data, 0, data.Length);
                fs.Flush();
                fs.Close();
            }
            else
            {
                StreamWriter sr = File.AppendText(path);
                sr.WriteLine(errorInfo);
                sr.Close();
            }
        }
        #endregion




        #region 获取filter的组合后的记录

        public List<AllData> GetAllData(AcquireData ad, ListBox lbox)
        {
            List<AllData> list = new List<AllData>();
            // A null search gives an empty list and sends no request.
            if (ad == null)
            {
                return list;
            }

            string url = Vars.tableUrl + "/storm/upload/search?";
            // Null members are left out of the query string, and so are both condition fields when
            // condition itself is null.
            var paramDic = new Dictionary<string, string>
            {
                { "table", ad.dataTable },
                { "condition_name", ad.condition == null ? null : ad.condition.conditionName },
                { "condition_value", ad.condition == null ? null : ad.condition.conditionValue },
                { "status_name", ad.dataStatus == null ? null : ad.dataStatus.statusName },
                { "status_value", ad.dataStatus == null ? null : ad.dataStatus.statusValue },
                { "start_date", ad.dateFrom },
                { "end_date", ad.dateTo }
            };

            int count = 0;
            StringBuilder sb = new StringBuilder();
            // Pairs are percent-encoded and joined with ampersands. For example, with only table
            // "a b" and status_name "dl" set, the URL ends in "?table=a%20b&status_name=dl".
            foreach (var kv in paramDic)
            {
                if (kv.Value != null)
                {
                    if (count > 0)
                        sb.Append("&");
                    sb.Append(kv.Key + "=" + Uri.EscapeDataString(kv.Value));
                    count++;
                }
            }
            url += sb.ToString();

            Stopwatch sw = new Stopwatch();
            sw.Start();
            string content = GetResult(url);
            sw.Stop();
            ShowListboxDown(lbox, "get数据时间：" + Math.Round(sw.Elapsed.TotalSeconds, 2));

            Stopwatch sw2 = new Stopwatch();
            sw2.Start();
            try
            {
                // A reply of "null" deserializes to null, so callers may get null as well as an
                // empty list. On invalid JSON, the raw reply is shown in the listbox and the empty
                // list is returned.
                list = JsonConvert.DeserializeObject<List<AllData>>(content);
            }
            catch
            {
                ShowListboxDown(lbox, content);
            }
            sw2.Stop();
            ShowListboxDown(lbox, "序列化get数据：" + Math.Round(sw2.Elapsed.TotalSeconds, 2));
            return list;
        }

        #endregion



        /// <summary>
        /// Selecting the newly added last entry scrolls the ListBox to it, so the log keeps showing
        /// its latest line.
        /// </summary>
        public static void ShowListboxDown(ListBox lbox, string content)
        {
            lbox.Items.Add(content);
            lbox.SelectedIndex = lbox.Items.Count - 1;
        }



        #region 显示listview记录
        public void ListviewLoad(List<AllData> alist, ListView li, string status, ListBox lbox)
        {
            // The shared lists are cleared first, even when alist is null, so ids, MixData objects
            // and rows from an earlier load never mix with the new ones.
            Vars.idFile_md5Dic.Clear();
            Vars.mixDataList.Clear();
            Form1.lviList.Clear();
            li.VirtualListSize = 0;
            if (alist == null)
            {
                return;
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();
            foreach (var ad in alist)
            {
                ListViewItem item = new ListViewItem();

                List<DbnameCatetory> dbnameCategory = null;
                try
                {
                    // Each JSON column is parsed on its own, and a parse failure leaves only that
                    // part null; one bad column blanks its own fields without dropping the row.
                    dbnameCategory = JsonConvert.DeserializeObject<List<DbnameCatetory>>(ad.db_json);
                }
                catch
                {
                }


                Source source = null;
                try
                {
                    source = JsonConvert.DeserializeObject<Source>(ad.source_json);
                }
                catch
                {
                }

                models.Process process = null;
                try
                {
                    process = JsonConvert.DeserializeObject<models.Process>(ad.process_json);
                }
                catch
                {
                }

                Evaluation_json evajson = null;
                // Evaluation JSON is parsed only when it is non-blank; otherwise words and pages
                // keep MixData's defaults.
                if (!string.IsNullOrWhiteSpace(ad.evaluation_json))
                {
                    try
                    {
                        evajson = JsonConvert.DeserializeObject<Evaluation_json>(ad.evaluation_json);
                    }
                    catch (Exception)
                    {
                    }
                }


                var mixData = new MixData();

                //添加id
                mixData.id = ad.id;
                // Duplicate ids in alist share one dictionary entry, and the later record's
                // file_md5 overwrites the earlier one, while each record still gets its own row.
                if (!Vars.idFile_md5Dic.Keys.Contains(mixData.id))
                    Vars.idFile_md5Dic.Add(mixData.id, null);

                //添加数据库名
                if (dbnameCategory != null)
                {
                    // Only the first db_json entry's db_name is used.
                    if (dbnameCategory.Count > 0)
                        mixData.db_name = dbnameCategory[0].db_name;
                }


                //添加文件位置
                if (source != null)
                {
                    // Null or empty source values become empty strings so the row cells below get
                    // text.
                    mixData.local_path = string.IsNullOrEmpty(source.local_path) ? "" : source.local_path;
                    mixData.ref_domain = string.IsNullOrEmpty(source.ref_domain) ? "" : source.ref_domain;
                    if (Vars.idFile_md5Dic.Keys.Contains(mixData.id))
                        Vars.idFile_md5Dic[mixData.id] = source.file_md5;

                    if (source.file_md5 != null)
                        mixData.file_md5 = source.file_md5;
                    mixData.file_size = source.file_size;
                }


                //添加状态和采集时间
                if (process != null)
                {
                    mixData.cb_time = process.cb_time;
                    mixData.dl_status = string.IsNullOrEmpty(process.dl_status) ? "" : process.dl_status;
                }



                if (evajson != null)
                {
                    mixData.words = evajson.words;
                    mixData.pages = evajson.pages;
                }

                var encoding = Encoding.UTF8;
                // The cell order is: id, selection flag (noStr), db_name, local_path, dl_status,
                // cb_time as yyyy-MM-dd HH:mm:ss, ref_domain, and an empty last cell.
                item.Text = mixData.id.ToString();
                item.SubItems.Add(Vars.noStr);
                item.SubItems.Add(mixData.db_name);
                item.SubItems.Add(encoding.GetString(encoding.GetBytes(mixData.local_path)));
                item.SubItems.Add(mixData.dl_status);
                item.SubItems.Add(mixData.cb_time.ToString("yyyy-MM-dd HH:mm:ss"));
                item.SubItems.Add(mixData.ref_domain);
                item.SubItems.Add("");
                // The row's Tag holds dl_status and the first cell's Tag holds file_md5, so both
                // can be read from a row without going back to mixDataList.
                item.Tag = mixData.dl_status.ToString();
                item.SubItems[0].Tag = mixData.file_md5;

                Form1.lviList.Add(item);
                Vars.mixDataList.Add(mixData);


            }
            sw.Stop();
            ShowListboxDown(lbox, "序列为listviewitem的时间：" + Math.Round(sw.Elapsed.TotalSeconds, 2));

            sw.Restart();
            // In virtual mode the ListView keeps no items itself; for each index below
            // VirtualListSize that it needs, it raises RetrieveVirtualItem.
            li.VirtualMode = true;
            li.RetrieveVirtualItem += Li_RetrieveVirtualItem;
            li.VirtualListSize = Form1.lviList.Count;
            sw.Stop();
            ShowListboxDown(lbox, "数据渲染时间：" + Math.Round(sw.Elapsed.TotalSeconds, 2));
        }

        private void Li_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // With no cached rows, e.Item is left unset.
            if (Form1.lviList == null || Form1.lviList.Count == 0)
            {
                return;
            }
            // Rows are served by index straight from Form1.lviList, so that list has to stay
            // filled while VirtualListSize is above zero.
            e.Item = Form1.lviList[e.ItemIndex];
            if (e.ItemIndex == Form1.lviList.Count)
            {
                Form1.lviList = null;
            }
        }
        #endregion

        #region 得到盘的剩余空间

        /// <summary>
        /// 得到盘的剩余空间
        /// </summary>
        /// <param name="drive">参数C:\\</param>
        /// <returns></returns>
        public decimal ListDiskQuota(string drive)
        {
            // Scans every logical disk through WMI and keeps the FreeSpace of the one whose
            // Caption equals drive in upper case; for example, "c:" matches the disk captioned
            // "C:".
            ManagementObjectSearcher disks = new ManagementObjectSearcher("SELECT   *   FROM   Win32_LogicalDisk");
            decimal m = 0m;
            ManagementObjectCollection collection = disks.Get();
            foreach (ManagementObject disk in collection)
            {
                if (disk["Caption"].ToString() == drive.ToUpper())
                {
                    // Any failure to read or parse FreeSpace leaves 0. Since 0 is also returned
                    // when no disk matches, a full disk and an unknown drive look the same to the
                    // caller.
                    try
                    {
                        object bytes = disk["FreeSpace"];
                        m = decimal.Parse(bytes.ToString());
                    }
                    catch { }
                }
            }

            return m;
        }
        #endregion

        #region 修改某一字段
        public bool AlterDataValue(string table, string id, string field, string subfield, string value)
        {
            // Wraps a single-record update. int.Parse throws FormatException for a non-numeric id
            // before any request is sent.
            var updata = new UpData
            {
                field = field,
                ids = new List<int>() { int.Parse(id) },
                subField = subfield,
                table = table,
                val = value
            };
            return UpdatasubField(updata);
        }
        /// <summary>
        /// Same as the overload above, but it passes an int as the value.
        /// </summary>
        public bool AlterDataValue(string table, string id, string field, string subfield, int value)
        {
            var updata = new UpData
            {
                field = field,
                ids = new List<int>() { int.Parse(id) },
                subField = subfield,
                table = table,
                val = value
            };
            return UpdatasubField(updata);
        }

        #endregion

        #region 对字符串加密
        /////////////////////////////////////////////////
        //对字符串加密
        /////////////////////////////////////////////////
        public string EncodeStr(string ss)
        {
            // A 32-byte key with RijndaelManaged's default 128-bit block gives AES-256. DecodeStr
            // uses the same key, mode and padding, which is what lets it reverse this method.
            byte[] key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");// 32位密钥
            byte[] buffer = Encoding.UTF8.GetBytes(ss);

            RijndaelManaged managed = new RijndaelManaged();
            managed.Key = key;
            managed.Mode = System.Security.Cryptography.CipherMode.ECB;
            managed.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            ICryptoTransform transform = managed.CreateEncryptor();
            // PKCS7 always adds padding: 5 UTF-8 bytes become one 16-byte block (24 Base64
            // characters), while exactly 16 bytes become 32 bytes (44 characters).
            buffer = transform.TransformFinalBlock(buffer, 0, buffer.Length);

            return Convert.ToBase64String(buffer);
        }
        #endregion

        #region 对字符串解密

        /////////////////////////////////////////////////
        //对字符串解密
        /////////////////////////////////////////////////
        public string DecodeStr(string ss)
        {
            byte[] key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");//获取32位key数组
            byte[] buffer = Convert.FromBase64String(ss);

            RijndaelManaged managed= new RijndaelManaged();
            managed.Key = key;
            managed.Mode = System.Security.Cryptography.CipherMode.ECB;
            managed.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            ICryptoTransform transform = managed.CreateDecryptor();
            // Input that is not valid Base64 throws FormatException at FromBase64String.
            // Ciphertext made with another key, or truncated, usually fails the padding check with
            // CryptographicException. Neither is caught here.
            buffer = transform.TransformFinalBlock(buffer, 0, buffer.Length);

            return Encoding.UTF8.GetString(buffer);
        }
        #endregion

        #region 写入和读取txt
        public void CreateTxt(string path, string content)
        {
            // FileMode.Create overwrites an existing file, and StreamWriter writes UTF-8 without a
            // byte-order mark, matching the encoding ReadTxt reads with.
            FileStream fs = new FileStream(path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(content);
            sw.Flush();
            sw.Close();
            fs.Close();
        }

        public string ReadTxt(string path)
        {
            // Reads as UTF-8, though a byte-order mark in the file still decides the encoding.
            StreamReader sr = new StreamReader(path, Encoding.UTF8);
            string content = sr.ReadToEnd();
            sr.Close();
            return content;
        }
        #endregion

        #region 计算文件md5值
        /// <summary>
        /// 计算文件md5值
        /// </summary>
        /// <returns></returns>
        public string GetMD5HashFromFile(string fileName)
        {
            // A missing file gives an empty string without a message box; other failures, such as
            // denied access, show one and also return an empty string.
            if (!File.Exists(fileName))
                return "";

            try
            {
                // FileShare.ReadWrite lets the hash be computed while another process has the file
                // open for writing.
                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();

                // Each of the 16 hash bytes is formatted as two lowercase hex digits, giving a
                // 32-character string.
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show("GetMD5HashFromFile() fail,error:" + ex.Message);
                return "";
            }
        }

        #endregion

        #region 检查file_md的值是否已经存在


        /// <summary>
        /// Returns true when the hash exists, and also whenever the reply cannot be read as a
        /// File_md5. That covers a request error message, or a "null" reply, where f1 is null and
        /// f1.Exist throws. False comes back only when the server says the hash is absent, with the
        /// raw reply in reason.
        /// </summary>
        public bool CheckFile1_md5(string url, ref string reason)
        {
            string result = GetResult(url);
            File_md5 f1 = null;
            try
            {
                f1 = JsonConvert.DeserializeObject<File_md5>(result);
                if (f1.Exist)
                {
                    reason = "file_md5已存在！";
                    return true;
                }
                else
                {
                    reason = result;
                    return false;
                }


            }
            catch
            {
                reason = result;
                return true;
            }
        }


        public bool AddFile_md5Result(string md5, ref string reason)
        {
            // Success is recognised only when the body is exactly the text null. Anything else,
            // including an error message from GetResult, is handed back through reason.
            string url = Vars.addFile_md5 + md5;
            string result = GetResult(url);

            if (result == "null")
                return true;
            else
            {
                reason = result;
                return false;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 复制类容到剪切板
        /// </summary>
        public void CopyData(ListView lv)
        {
            // Works from the mouse position at the time of the call rather than from the
            // selection. A selection only has to exist; the copied text is the cell under the
            // cursor.
            Point p = lv.PointToClient(Control.MousePosition);

            if (lv.SelectedIndices.Count > 0)
            {

                ListViewItem item = lv.GetItemAt(p.X, p.Y);

                if (item == null)
                {
                    MessageBox.Show("复制失败！");
                    return;
                }

                ListViewItem.ListViewSubItem subItem = item.GetSubItemAt(p.X, p.Y);

                var text = subItem.Text;


                try
                {
                    Clipboard.SetDataObject(text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }


            }
            else
            {
                MessageBox.Show("没有选中信息");
            }
        }
        #endregion

        #region  确定url基础地址
        /// <summary>
        /// 确定url基础地址
        /// </summary>
        public void SetBaseUrl(ToolStripLabel tssl)
        {

            // Replaces the shared tableUrl that every later table request builds on.
            Vars.tableUrl = WhichBaseUrl();

            // The label text depends only on whether the chosen URL contains "141".
            if (Vars.tableUrl.ToLower().Contains("141"))
                tssl.Text = "内网";
            else
                tssl.Text = "外网";
        }
        #endregion

        #region 确定是内外网url地址
        /// <summary>
        /// 确定是内外网url地址
        /// </summary>
        /// <returns></returns>
        private string WhichBaseUrl()
        {
            // Probes the intranet address, and only a reply equal to yes, ignoring case, keeps it.
            // A failed request, whose error message GetResult returns, selects the outer address.
            string inorout = GetResult(Vars.tableInUrl + "/storm/text");
            if (inorout.ToLower() == "yes")
                return Vars.tableInUrl;
            else
                return Vars.tableOutUrl;
        }
        #endregion


        #region 去除数字前面的0

        /// <summary>
        /// Strips leading zeros one at a time by recursion: "007" becomes "7", and "000" becomes ""
        /// because Substring on the empty remainder throws and the catch returns it. A null input
        /// also lands in the catch and comes back as null.
        /// </summary>
        public string RemoveBefore0(string content)
        {
            try
            {
                string s = content.Substring(0, 1);
                if (s == "0")
                {
                    return RemoveBefore0(content.Substring(1));
                }
            }
            catch
            {
            }
            return content;
        }



        #endregion

        #region column index
        /// <summary>
        /// Header text is compared trimmed and lower-cased, so " ID " matches "id". When no header
        /// matches, the result is -1, the same value the Vars column-index fields start with.
        /// </summary>
        public int GetStColumnIndex(ListView lv, string columnName)
        {
            var column = lv.Columns.Cast<ColumnHeader>().FirstOrDefault(x => x.Text.Trim().ToLower() == columnName.Trim().ToLower());
            return column == null ? -1 : column.Index;
        }
        #endregion

        #region 修改两个分析文件出错后巧妙的修改file_size,pages,words


        /// <summary>
        /// Reads pages, words and size from the file through the Pdf model and writes each positive
        /// value back: pages and words into evaluation_json, file_size into source_json. A value of
        /// 0 or less is reported instead of written. Returns the collected messages, which is an
        /// empty string when the file is usable and all three updates succeed.
        /// </summary>
        public string AlterPagesWordsFile_size(string path, string table, string id, ref bool hasDelete)
        {
            var strb = new StringBuilder();
            var pdfHandle = new file_uploader7.models.Pdf(path);

            // When isPdfInUse is false, the file is reported as possibly damaged and no update is
            // attempted.
            if (!pdfHandle.isPdfInUse)
            {
                strb.Append("经程序检查该文件是坏的，但是也有可能时程序检查失误，请您亲自核实一下。");
                pdfHandle.Dispose();
            }

            else
            {
                var pages = pdfHandle.pageSum;
                var fileSize = pdfHandle.pdfFileSize;
                var words = pdfHandle.pdfWords;
                if (pages > 0)
                {
                    if (!this.AlterDataValue(table, id, Vars.Sevaluation_json, Vars.Spages, pages))
                        strb.AppendLine("pages修改失败！");
                }
                else
                {
                    strb.AppendLine("获取文件pages失败！");
                }

                if (words > 0)
                {
                    if (!this.AlterDataValue(table, id, Vars.Sevaluation_json, Vars.Swords, words))
                        strb.AppendLine("words修改失败！");
                }
                else { strb.AppendLine("获取文件words失败!"); }

                if (fileSize > 0)
                {
                    if (!this.AlterDataValue(table, id, Vars.Ssource_json, Vars.Sfile_size, fileSize))
                        strb.AppendLine("file_size修改失败！");
                }
                else { strb.AppendLine("获取文件file_size失败!"); }
            }


            return strb.ToString();
        }


        #endregion

        /// <summary>
        /// Saves Vars.endSaveData as JSON to endSave.txt, overwriting any earlier save, then ends
        /// the process with exit code 0. If the write throws, the process does not exit here.
        /// </summary>
        public static void Exit()
        {
            string content = JsonConvert.SerializeObject(Vars.endSaveData);
            File.WriteAllText(Vars.endSavePath, content);
            Environment.Exit(0);
        }
    }
}
