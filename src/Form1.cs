/*
 * Runs the main window. On load it signs in with the client id, this machine's MAC and IP, fills
 * the table list, resolves the listView1 column indices into Vars and restores the last search. A
 * search turns the filters into an AcquireData and hands it to HForm, which fills listView1; each
 * view row is read back by index from lviList. An upload works through the selected rows, copying
 * each file to the share and updating its record. Vars.endSaveData carries the latest filters from
 * one search or start to the next, and sbError collects the errors of one upload run.
 */
using file_uploader7.define;
using file_uploader7.handlers;
using file_uploader7.models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace file_uploader7
{
    /// <summary>
    /// 主窗口：选表、筛选、查询记录，上传选中记录的文件
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// HForm calls such as UpdatasubField append their errors here. btnUpload_Click writes the
        /// collected text with WriteError, shows it and clears it, so one message covers a whole
        /// upload run. Being static, it is shared by every Form1 instance.
        /// </summary>
        public static StringBuilder sbError = new StringBuilder();
        /// <summary>
        /// Holds the rows behind listView1 by position: btnUpload_Click reads each selected view
        /// index i as lviList[i].
        /// </summary>
        public static List<ListViewItem> lviList = new List<ListViewItem>();

        internal ComboBox cbTable = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        internal ComboBox cbConditionName = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 90 };
        internal TextBox tbConditionValue = new TextBox { Width = 120 };
        internal ComboBox cbStatusName = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
        internal ComboBox cbStatusValue = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        internal DateTimePicker dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false, Width = 120 };
        internal DateTimePicker dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false, Width = 120 };
        internal Button btnSearch = new Button { Text = "查询" };
        internal Button btnUpload = new Button { Text = "上传" };
        internal ListView listView1 = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };
        internal ListBox lbLog = new ListBox { Dock = DockStyle.Bottom, Height = 100 };
        internal ToolStripStatusLabel tsslNet = new ToolStripStatusLabel();
        internal ToolStripStatusLabel tsslUser = new ToolStripStatusLabel();
        internal ToolStripStatusLabel tsslDisk = new ToolStripStatusLabel();

        /// <summary>
        /// 状态名对应的状态值字典
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, string>> statusValueDic = new Dictionary<string, Dictionary<int, string>>
        {
            { "dl", Vars.dl_statusDic },
            { "cb", Vars.cb_statusDic },
            { "zr", Vars.zr_statusDic }
        };

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout in code: the filter bar on top, the log list at the bottom, the status
        /// strip, and the list filling the rest. Form1_Load looks up Vars' column indices by these
        /// header texts, so renaming a header means changing it there too.
        /// </summary>
        private void InitializeComponent()
        {
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { new Label { Text = "表：", AutoSize = true }, cbTable,
                new Label { Text = "条件：", AutoSize = true }, cbConditionName, tbConditionValue,
                new Label { Text = "状态：", AutoSize = true }, cbStatusName, cbStatusValue,
                new Label { Text = "日期：", AutoSize = true }, dtpFrom, dtpTo, btnSearch, btnUpload });
            var statusStrip1 = new StatusStrip();
            statusStrip1.Items.AddRange(new ToolStripItem[] { tsslNet, tsslUser, tsslDisk });
            listView1.Columns.Add("id", 60);
            listView1.Columns.Add("选中", 50);
            listView1.Columns.Add("数据库", 100);
            listView1.Columns.Add("文件位置", 220);
            listView1.Columns.Add("状态", 50);
            listView1.Columns.Add("采集时间", 140);
            listView1.Columns.Add("来源", 120);
            listView1.Columns.Add("上传结果", 220);
            // 排序器须在VirtualMode打开前设置
            listView1.ListViewItemSorter = new ListViewColumnSorter();
            listView1.ColumnClick += ListViewHelper.ListView_ColumnClick;
            listView1.DoubleClick += listView1_DoubleClick;

            cbConditionName.Items.AddRange(new object[] { "请选择", Vars.Sdb_name, Vars.Sref_domain, Vars.Slocal_path });
            cbConditionName.SelectedIndex = 0;
            cbStatusName.Items.Add("请选择");
            cbStatusName.Items.AddRange(Vars.statusDic.Keys.ToArray());
            cbStatusName.SelectedIndexChanged += cbStatusName_SelectedIndexChanged;
            cbStatusName.SelectedIndex = 0;
            btnSearch.Click += btnSearch_Click;
            btnUpload.Click += btnUpload_Click;

            Controls.AddRange(new Control[] { listView1, lbLog, top, statusStrip1 });
            Text = "文件上传";
            ClientSize = new Size(1100, 600);
            Load += Form1_Load;
            FormClosing += Form1_FormClosing;
        }

        /// <summary>
        /// The order matters here. The base URL and network label are set first, then sign-in runs.
        /// Only a signed-in user gets the table list, because GetTable takes Vars.user.shortName.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            HForm h = new HForm();
            h.SetBaseUrl(tsslNet);

            //登录
            Vars.localIp = h.GetIp();
            // The answer is a User as JSON on success, or other text when sign-in fails.
            string content = h.GetResult(Vars.userUrl + "?clientId=" + Vars.clientId + "&mac=" + h.GetMac() + "&ip=" + Vars.localIp);
            User user = null;
            // A body that is not JSON makes deserializing throw. The exception is swallowed so
            // that user stays null and the raw answer is shown below.
            try
            {
                user = JsonConvert.DeserializeObject<User>(content);
            }
            catch
            {
            }
            if (user == null || !user.success)
            {
                MessageBox.Show(user == null ? "登录失败：" + content : user.message);
                // Exit ends the whole process with code 1, so no further setup runs after a
                // refused sign-in.
                Environment.Exit(1);
                return;
            }
            Vars.user = user;
            tsslUser.Text = "用户：" + user.nickname;

            //程序所在盘的剩余空间
            decimal free = h.ListDiskQuota(Path.GetPathRoot(Application.StartupPath).TrimEnd('\\'));
            // Before the lookup, the drive root such as C:\ was trimmed to C:. The free bytes are
            // turned into gigabytes at two decimals: 53687091200 / 1024 / 1024 / 1024 = 50 gives
            // 剩余空间：50G.
            tsslDisk.Text = "剩余空间：" + Math.Round(free / 1024 / 1024 / 1024, 2) + "G";

            h.GetTable(Vars.user.shortName, cbTable);

            // Each index is found from the header text set in InitializeComponent, and cells
            // elsewhere are read through these Vars fields. For example, 文件位置 is the fourth
            // header, so its index is 3.
            Vars.idColumnIndex = h.GetStColumnIndex(listView1, "id");
            Vars.selectedStatusColumnIndex = h.GetStColumnIndex(listView1, "选中");
            Vars.categoryColumnIndex = h.GetStColumnIndex(listView1, "数据库");
            Vars.fileLocationColumnIndex = h.GetStColumnIndex(listView1, "文件位置");
            Vars.statusColumnIndex = h.GetStColumnIndex(listView1, "状态");
            Vars.cbTimeColumnIndex = h.GetStColumnIndex(listView1, "采集时间");
            Vars.sourceUrlColumnIndex = h.GetStColumnIndex(listView1, "来源");
            Vars.uploadResultColumnIndex = h.GetStColumnIndex(listView1, "上传结果");

            //恢复上次的查询条件
            if (File.Exists(Vars.endSavePath))
            {
                try
                {
                    // A file that parses to null gives a fresh EndSaveData. A file that throws
                    // keeps whatever Vars.endSaveData already held.
                    Vars.endSaveData = JsonConvert.DeserializeObject<EndSaveData>(h.ReadTxt(Vars.endSavePath)) ?? new EndSaveData();
                }
                catch
                {
                }
                // acquireData may be null here, after an empty save or a failed parse, and
                // RestoreAcquireData then does nothing.
                RestoreAcquireData(Vars.endSaveData.acquireData);
            }
        }

        private void RestoreAcquireData(AcquireData ad)
        {
            if (ad == null)
            {
                return;
            }
            cbTable.SelectedItem = ad.dataTable;
            if (ad.condition != null)
            {
                cbConditionName.SelectedItem = ad.condition.conditionName;
                tbConditionValue.Text = ad.condition.conditionValue;
            }
            if (ad.dataStatus != null)
            {
                // The status name must be selected first: that fires
                // cbStatusName_SelectedIndexChanged, which refills cbStatusValue, and only then
                // can the value be matched. The saved statusName is a field name, so statusDic is
                // searched by value to get its key; for example, Vars.Scb_status gives cb.
                cbStatusName.SelectedItem = Vars.statusDic.FirstOrDefault(x => x.Value == ad.dataStatus.statusName).Key;
                // Saved values hold only the code, while the items are code:text, so 4 matches the
                // item starting with "4:".
                cbStatusValue.SelectedItem = cbStatusValue.Items.Cast<string>().FirstOrDefault(x => x.StartsWith(ad.dataStatus.statusValue + ":"));
            }
            // A null date leaves the picker unchecked, so that end of the range stays open on the
            // next search.
            dtpFrom.Checked = ad.dateFrom != null;
            if (dtpFrom.Checked)
                dtpFrom.Value = DateTime.Parse(ad.dateFrom);
            dtpTo.Checked = ad.dateTo != null;
            if (dtpTo.Checked)
                dtpTo.Value = DateTime.Parse(ad.dateTo);
        }

        /// <summary>
        /// Refills the value list for the chosen name with code:text items such as 8:下载完成 and
        /// selects the first. The 请选择 entry has no dictionary, so the list stays empty for it.
        /// </summary>
        private void cbStatusName_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbStatusValue.Items.Clear();
            if (statusValueDic.ContainsKey(cbStatusName.Text))
            {
                cbStatusValue.Items.AddRange(statusValueDic[cbStatusName.Text].Select(x => x.Key + ":" + x.Value).ToArray());
                cbStatusValue.SelectedIndex = 0;
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Index 0 is the 请选择 placeholder, so an index of 0 or below means no table is chosen.
            if (cbTable.SelectedIndex <= 0)
            {
                HForm.ShowListboxDown(lbLog, "请选择表！");
                return;
            }
            // Dates go out as yyyy-MM-dd, the form RestoreAcquireData parses back. An unchecked
            // picker sends null.
            var ad = new AcquireData
            {
                dataTable = cbTable.Text,
                dateFrom = dtpFrom.Checked ? dtpFrom.Value.ToString("yyyy-MM-dd") : null,
                dateTo = dtpTo.Checked ? dtpTo.Value.ToString("yyyy-MM-dd") : null
            };
            if (cbConditionName.SelectedIndex > 0)
                ad.condition = new Condition { conditionName = cbConditionName.Text, conditionValue = tbConditionValue.Text };
            if (cbStatusName.SelectedIndex > 0)
                ad.dataStatus = new DataStatus { statusName = Vars.statusDic[cbStatusName.Text], statusValue = cbStatusValue.Text.Split(':')[0] };
            // Stored here so that Form1_Load can restore these filters at the next start.
            Vars.endSaveData.acquireData = ad;

            HForm h = new HForm();
            h.ListviewLoad(h.GetAllData(ad, lbLog), listView1, ad.dataStatus == null ? null : ad.dataStatus.statusValue, lbLog);
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            HForm h = new HForm();
            string table = cbTable.Text;
            var items = listView1.SelectedIndices.Cast<int>().Select(i => lviList[i]).ToList();
            // Every selected row is marked in the 选中 column before any upload starts.
            items.ForEach(x => x.SubItems[Vars.selectedStatusColumnIndex].Text = Vars.yesStr);
            foreach (var item in items)
            {
                // Each row's result text, either success or the reason for failure, goes into its
                // 上传结果 cell.
                item.SubItems[Vars.uploadResultColumnIndex].Text = Upload(h, table, item.SubItems[Vars.idColumnIndex].Text, item.SubItems[Vars.fileLocationColumnIndex].Text);
            }
            // listView1 draws its rows from lviList, so the changed cells show only after a
            // repaint.
            listView1.Invalidate();

            // Errors from all rows are reported once, after the loop.
            if (sbError.Length > 0)
            {
                h.WriteError(sbError.ToString());
                MessageBox.Show(sbError.ToString());
                sbError.Clear();
            }
        }

        /// <summary>
        /// 上传一条记录的文件，返回上传结果
        /// </summary>
        private string Upload(HForm h, string table, string id, string localPath)
        {
            // An empty MD5 is taken as a missing local file, and nothing is sent.
            string md5 = h.GetMD5HashFromFile(localPath);
            if (md5 == "")
                return "本地文件不存在！";

            string reason = "";
            // A file whose MD5 is already registered is not copied again. Instead, the record's
            // dl_status is set to 9 and the service's reason, such as file_md5已存在！, becomes the
            // result.
            if (h.CheckFile1_md5(Vars.file_md5Url1 + md5, ref reason))
            {
                h.AlterDataValue(table, id, Vars.Sprocess_json, Vars.Sdl_status, 9);
                return reason;
            }

            // The file lands in one folder per table under Vars.serverPath, for example
            // share\rec_cb_demo_2024\a.pdf. Copy with true replaces a file of the same name.
            string remoteDir = Vars.serverPath + @"\" + table;
            string remotePath = remoteDir + @"\" + Path.GetFileName(localPath);
            try
            {
                Directory.CreateDirectory(remoteDir);
                File.Copy(localPath, remotePath, true);
            }
            catch (Exception ex)
            {
                return "复制到服务器失败：" + ex.Message;
            }
            // Registration comes after the copy. If it is refused, the copied file stays on the
            // share and the record is not changed.
            if (!h.AddFile_md5Result(md5, ref reason))
                return reason;

            // A single & is used rather than &&, so all three updates run even when one fails, and
            // altered is true only if all three succeed. Status 16 is the one a search for
            // 16:质检完成,已上传到服务器 finds.
            bool altered = h.AlterDataValue(table, id, Vars.Ssource_json, Vars.Sfile_md5, md5)
                & h.AlterDataValue(table, id, Vars.Ssource_json, Vars.Sremote_path, remotePath)
                & h.AlterDataValue(table, id, Vars.Sprocess_json, Vars.Sdl_status, 16);
            bool hasDelete = false;
            // The text returned by the page, word and size update is appended to the result.
            return (altered ? "上传成功" : "上传成功，修改记录失败") + h.AlterPagesWordsFile_size(localPath, table, id, ref hasDelete);
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            // Copies the text of the cell under the mouse pointer to the clipboard.
            new HForm().CopyData(listView1);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            HForm.Exit();
        }
    }
}
