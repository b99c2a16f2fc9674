/*
 * The jobs of file_uploader7, driven through Form1 as the program creates it, against the
 * stand-in server stubs/storm started in-process on a free port whose number holds 141 (the
 * mark of 内网). Each test works in a new folder of its own: endSave.txt, the local files and the
 * share. Needs MONO_IOMAP=all, as the program does, for the share's \ paths.
 */
using file_uploader7;
using file_uploader7.define;
using file_uploader7.handlers;
using file_uploader7.models;
using storm;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace file_uploader7.Tests
{
    /// <summary>
    /// xUnit creates a fresh instance for each test, so the folder and server made in the
    /// constructor belong to one test. Dispose closes the form and stops the server.
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "file_uploader7_" + Guid.NewGuid().ToString("N"));
        private readonly StormServer server;
        private Form1 form;

        /// <summary>
        /// Sets the current directory to the test's folder, so relative paths such as endSave.txt
        /// and stubs/storm/files/a.pdf resolve inside it. Ports are tried upward from 14100 until
        /// Start succeeds. Each try reads data.json afresh, so every test begins from the same
        /// records and MD5 list.
        /// </summary>
        public JobTests()
        {
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            for (int port = 14100; server == null; port++)
            {
                try
                {
                    server = new StormServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
                    server.Start(port);
                    string baseUrl = "http://127.0.0.1:" + port;
                    // Every service URL in Vars points at this server.
                    Vars.tableInUrl = Vars.tableOutUrl = Vars.tableUrl = baseUrl;
                    Vars.userUrl = baseUrl + StormServer.UserPath;
                    Vars.file_md5Url1 = baseUrl + StormServer.Md5ExistPath;
                    Vars.addFile_md5 = baseUrl + StormServer.Md5AddPath;
                }
                catch (Exception)
                {
                    server = null;
                }
            }
            // This must equal the clientId in data.json. Otherwise SignIn refuses, and Form1_Load
            // ends the process.
            Vars.clientId = "demo-client";
            Vars.serverPath = Path.Combine(dir, "share");
            // Vars and Form1.sbError are static and outlive a test, so they are reset here. This
            // shared state, along with the current directory, is why parallel runs are turned off.
            Vars.endSaveData = new EndSaveData();
            Form1.sbError.Clear();
        }

        public void Dispose()
        {
            if (form != null)
                form.Dispose();
            server.Stop();
        }

        /// <summary>
        /// Show raises Load, so sign-in, the table list and the restore from endSave.txt all happen
        /// here.
        /// </summary>
        private void Open()
        {
            form = new Form1();
            form.Show();
        }

        private string[] Column(int column)
        {
            // Reads every row through Items[i] up to VirtualListSize, giving the cells in the
            // order the view shows them.
            return Enumerable.Range(0, form.listView1.VirtualListSize).Select(i => form.listView1.Items[i].SubItems[column].Text).ToArray();
        }

        private void Search(string table)
        {
            form.cbTable.SelectedItem = table;
            form.btnSearch.PerformClick();
        }

        private static void MakePdf(string path, params string[][] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var lines in pages)
            {
                var page = builder.AddPage(PageSize.A4);
                for (int i = 0; i < lines.Length; i++)
                    page.AddText(lines[i], 12, new PdfPoint(50, 700 - 20 * i), font);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, builder.Build());
        }

        [Fact]
        public void Start_signs_in_and_shows_network_user_and_free_space()
        {
            Open();

            Assert.Equal("内网", form.tsslNet.Text);
            Assert.Equal("demo", Vars.user.shortName);
            Assert.Contains("演示用户", form.tsslUser.Text);
            Assert.Equal(Vars.localIp, Vars.user.ip);
            Assert.True(decimal.Parse(form.tsslDisk.Text.Split('：')[1].TrimEnd('G')) > 0);
            // 文件位置 is the fourth header, so its index is 3.
            Assert.Equal(3, Vars.fileLocationColumnIndex);
        }

        [Fact]
        public void Table_combo_holds_only_the_users_tables()
        {
            Open();

            Assert.Equal(new[] { "请选择", "rec_cb_demo_2024", "rec_cb_demo_2025" }, form.cbTable.Items.Cast<string>());
        }

        [Fact]
        public void Search_sends_the_filters_and_each_search_replaces_the_rows()
        {
            Open();
            // With no table chosen, the click only logs a message and loads no rows.
            form.btnSearch.PerformClick();
            Assert.Equal("请选择表！", form.lbLog.Items[form.lbLog.Items.Count - 1]);
            Assert.Equal(0, form.listView1.VirtualListSize);

            form.cbConditionName.SelectedItem = Vars.Sdb_name;
            form.tbConditionValue.Text = "cnki";
            Search("rec_cb_demo_2024");
            // The condition db_name = cnki matches records 9 and 2, and mixDataList holds the same
            // two.
            Assert.Equal(new[] { "9", "2" }, Column(0));
            Assert.Equal(2, Vars.mixDataList.Count);

            // The condition goes back to 请选择, so it is left out of the query. Status dl = 8 from
            // 2024-04-01 then leaves only record 10.
            form.cbConditionName.SelectedIndex = 0;
            form.cbStatusName.SelectedItem = "dl";
            form.cbStatusValue.SelectedItem = "8:下载完成";
            form.dtpFrom.Checked = true;
            form.dtpFrom.Value = new DateTime(2024, 4, 1);
            form.btnSearch.PerformClick();
            Assert.Equal(new[] { "10" }, Column(0));
            Assert.Single(Form1.lviList);

            // With the date unchecked and the status switched to zr = 1, only record 9 matches.
            form.dtpFrom.Checked = false;
            form.cbStatusName.SelectedItem = "zr";
            form.cbStatusValue.SelectedItem = "1:已注入";
            form.btnSearch.PerformClick();
            Assert.Equal(new[] { "9" }, Column(0));
        }

        [Fact]
        public void Header_clicks_sort_ascending_then_descending_numbers_as_numbers()
        {
            Open();
            Search("rec_cb_demo_2024");
            // Rows come back as 9, 10, 2. A first header click sorts numbers by value rather than
            // as text, where 10 would come before 2, and a second click reverses the order.
            Assert.Equal(new[] { "9", "10", "2" }, Column(0));

            ListViewHelper.ListView_ColumnClick(form.listView1, new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "2", "9", "10" }, Column(0));
            ListViewHelper.ListView_ColumnClick(form.listView1, new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "10", "9", "2" }, Column(0));
        }

        [Fact]
        public void Double_click_copies_the_cell_under_the_mouse()
        {
            Open();
            Search("rec_cb_demo_2024");
            form.listView1.SelectedIndices.Add(1);
            Rectangle cell = form.listView1.Items[1].SubItems[Vars.sourceUrlColumnIndex].Bounds;
            Cursor.Position = form.listView1.PointToScreen(new Point(cell.X + 5, cell.Y + cell.Height / 2));

            // OnDoubleClick is protected, so it is invoked by reflection to raise DoubleClick. The
            // cursor is already placed 5 px inside row 1's 来源 cell.
            typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form.listView1, new object[] { EventArgs.Empty });

            Assert.Equal("docs.example.com", Clipboard.GetText());
        }

        [Fact]
        public void Upload_copies_registers_and_updates_then_refuses_the_same_file()
        {
            // a.pdf has one page with the lines a b and c d, 4 words in all. b.pdf has two pages
            // with 1 and 2 words. The third record's file is not made.
            MakePdf(Path.Combine(dir, "stubs/storm/files/a.pdf"), new[] { "a b", "c d" });
            MakePdf(Path.Combine(dir, "stubs/storm/files/b.pdf"), new[] { "one" }, new[] { "two three" });
            Open();
            Search("rec_cb_demo_2024");
            for (int i = 0; i < 3; i++)
                form.listView1.SelectedIndices.Add(i);

            form.btnUpload.PerformClick();

            // All three selected rows are marked yes, and only the row with the missing file
            // fails.
            Assert.Equal(new[] { "yes", "yes", "yes" }, Column(Vars.selectedStatusColumnIndex));
            string[] results = Column(Vars.uploadResultColumnIndex);
            Assert.Equal(new[] { "上传成功", "上传成功", "本地文件不存在！" }, results);
            string remote = Vars.serverPath + @"\rec_cb_demo_2024\a.pdf";
            Assert.Equal(File.ReadAllBytes("stubs/storm/files/a.pdf"), File.ReadAllBytes(remote));

            // After the upload, records 9 and 10 carry dl status 16. a.pdf gives 1 page, 4 words
            // and its byte size.
            form.cbStatusName.SelectedItem = "dl";
            form.cbStatusValue.SelectedItem = "16:质检完成,已上传到服务器";
            form.btnSearch.PerformClick();
            Assert.Equal(new[] { "9", "10" }, Column(0));
            MixData a = Vars.mixDataList[0];
            Assert.Equal(new HForm().GetMD5HashFromFile("stubs/storm/files/a.pdf"), a.file_md5);
            Assert.Equal(new[] { 1, 4, (int)new FileInfo("stubs/storm/files/a.pdf").Length }, new[] { a.pages, a.words, a.file_size });
            Assert.Equal(new[] { 2, 3 }, new[] { Vars.mixDataList[1].pages, Vars.mixDataList[1].words });

            // Uploading a.pdf again finds its MD5 registered, so the result is file_md5已存在！.
            // Record 9's dl status becomes 9, and the next search for 16 finds only record 10.
            form.listView1.SelectedIndices.Add(0);
            form.btnUpload.PerformClick();
            Assert.Equal("file_md5已存在！", Column(Vars.uploadResultColumnIndex)[0]);
            form.btnSearch.PerformClick();
            Assert.Equal(new[] { "10" }, Column(0));
        }

        [Fact]
        public void Pdf_counts_pages_words_on_every_line_and_file_size()
        {
            string path = Path.Combine(dir, "c.pdf");
            // Two pages with 2 + 2 + 1 = 5 words.
            MakePdf(path, new[] { "a b", "c d" }, new[] { "e" });

            var pdf = new Pdf(path);
            Assert.True(pdf.isPdfInUse);
            Assert.Equal(new[] { 2, 5, (int)new FileInfo(path).Length }, new[] { pdf.pageSum, pdf.pdfWords, pdf.pdfFileSize });

            // Text that is not a PDF makes isPdfInUse false.
            File.WriteAllText(path, "not a pdf");
            Assert.False(new Pdf(path).isPdfInUse);
        }

        [Fact]
        public void Update_answers_true_for_empty_list_and_logs_each_error_form()
        {
            var h = new HForm();

            // An empty error list from the server counts as success and logs nothing.
            Assert.True(h.UpdatasubField(new UpData("rec_cb_demo_2024", "process_json", "cb_status", 4, new List<int> { 9 })));
            Assert.Equal("", Form1.sbError.ToString());
            // Id 77 does not exist, so the result is false. The logged line starts with all ids of
            // the request, 9,77, followed by the message.
            Assert.False(h.UpdatasubField(new UpData("rec_cb_demo_2024", "process_json", "cb_status", 4, new List<int> { 9, 77 })));
            Assert.Contains("9,77:记录不存在", Form1.sbError.ToString());
            // An unknown table is refused as a whole, in the single-object form. It is logged as
            // 9:表不存在：rec_cb_none_2024.
            Assert.False(h.UpdatasubField(new UpData("rec_cb_none_2024", "process_json", "cb_status", 4, new List<int> { 9 })));
            Assert.Contains("9:表不存在：rec_cb_none_2024", Form1.sbError.ToString());
        }

        [Fact]
        public void Start_restores_the_last_search_from_endSave_txt()
        {
            var ad = new AcquireData
            {
                dataTable = "rec_cb_demo_2025",
                condition = new Condition { conditionName = Vars.Sref_domain, conditionValue = "www.example.org" },
                dataStatus = new DataStatus { statusName = Vars.Scb_status, statusValue = "4" },
                dateFrom = "2024-02-03"
            };
            // The save file is written where Form1_Load looks for it, before the form opens.
            new HForm().CreateTxt(Vars.endSavePath, Newtonsoft.Json.JsonConvert.SerializeObject(new EndSaveData { acquireData = ad }));

            Open();

            Assert.Equal("rec_cb_demo_2025", form.cbTable.Text);
            Assert.Equal(new[] { Vars.Sref_domain, "www.example.org" }, new[] { form.cbConditionName.Text, form.tbConditionValue.Text });
            // The saved field name Vars.Scb_status maps back to cb, and code 4 maps to its
            // code:text item.
            Assert.Equal(new[] { "cb", "4:字段都填好,等待质检" }, new[] { form.cbStatusName.Text, form.cbStatusValue.Text });
            Assert.True(form.dtpFrom.Checked);
            Assert.Equal(new DateTime(2024, 2, 3), form.dtpFrom.Value.Date);
            // dateTo was not set, so that picker stays unchecked.
            Assert.False(form.dtpTo.Checked);
        }

        [Fact]
        public void Helpers_round_trip_and_strip_leading_zeros()
        {
            var h = new HForm();

            Assert.Equal("文件 file_md5", h.DecodeStr(h.EncodeStr("文件 file_md5")));
            // RemoveBefore0 strips leading zeros, and an all-zero string becomes empty.
            Assert.Equal(new[] { "120", "", "7" }, new[] { h.RemoveBefore0("00120"), h.RemoveBefore0("000"), h.RemoveBefore0("7") });
            h.CreateTxt(Path.Combine(dir, "t.txt"), "内容");
            Assert.Equal("内容", h.ReadTxt(Path.Combine(dir, "t.txt")));
        }
    }
}
