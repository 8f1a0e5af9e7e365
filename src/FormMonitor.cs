/*
 * Samples MainWindow.ls.Power at a user-set interval on a BackgroundWorker. Each reading is
 * plotted on a line chart, folded into a running average, maximum and minimum that MainWindow.ls
 * holds for the read-only text boxes, and written into an .xlsx workbook. The constructor reads
 * the axis limits from LimitRange.xml and resets the statistics. Load then creates the workbook
 * and the chart series, and the worker may only start after that, since every reading uses both.
 * Stopping, by button or after 50000 readings, writes the statistics and an Excel line chart into
 * the workbook; the state lives in static fields shared by all instances.
 */
namespace ralletia
{
    using log4net;
    using NPOI.SS.UserModel;
    using NPOI.SS.UserModel.Charts;
    using NPOI.SS.Util;
    using NPOI.XSSF.UserModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;
    using System.Xml;

    public class FormMonitor : Form
    {
        private IContainer components = null;
        private Label label1;
        private Label label2;
        private Label label3;
        private Chart chart1;
        private Button btnStop;
        private Button btnStart;
        private Button btnClear;
        private TextBox txtMonitorTime;
        private TextBox txtAver;
        private TextBox txtMax;
        private TextBox txtMin;
        public BackgroundWorker bkgMonitor;
        /// <summary>
        /// Number of readings taken since the last clear; it is also the X value of the next point
        /// and its row offset in the sheet.
        /// </summary>
        public static int timer = 0;
        public static List<double> LPower = new List<double>();
        public string interval;
        /// <summary>
        /// Set by CreateExcel; every later workbook read and write opens this file.
        /// </summary>
        public static string path = string.Empty;
        /// <summary>
        /// Raised by Stop or by the reading limit and polled by the worker, which does the
        /// stopping.
        /// </summary>
        public static bool bstop = false;
        public static bool bclear = false;
        /// <summary>
        /// Form width and height recorded at Load as the base of the resize ratios; they are 0
        /// until then.
        /// </summary>
        public static int X;
        public static int Y;
        /// <summary>
        /// Reading interval in milliseconds, recomputed from the text box on each pass.
        /// </summary>
        public static int MonitorInterval;
        /// <summary>
        /// Sum of all readings since the last clear, divided by the count for the average.
        /// </summary>
        public static float fsum = 0f;
        /// <summary>
        /// Filled in document order from the Range nodes; only entry 15 is read, for both charts' Y
        /// axes.
        /// </summary>
        public static List<float> ChartMin = new List<float>();
        public static List<float> ChartMax = new List<float>();

        public FormMonitor()
        {
            this.InitializeComponent();
            // Back-dates the last reading time, so the first check sees more than 60 s elapsed and
            // reads at once for any interval under 60 s.
            MainWindow.ls.MonitorTime = Environment.TickCount - 60000;
            Thread.Sleep(20);
            XmlDocument document = new XmlDocument();
            document.Load("LimitRange.xml");
            string xpath = "/Limit/LimitRange/Range";
            XmlNodeList list = document.SelectNodes(xpath);
            foreach (XmlNode node in list)
            {
                // The invariant culture makes "." the decimal mark whatever the system locale; a
                // Range without the attribute throws here.
                ChartMin.Add((float)Convert.ToDouble(node.Attributes["min"].Value, CultureInfo.InvariantCulture));
                ChartMax.Add((float)Convert.ToDouble(node.Attributes["max"].Value, CultureInfo.InvariantCulture));
            }
            MainWindow.ls.fAverValueS = "0";
            MainWindow.ls.fMaxValueS = "0";
            MainWindow.ls.fMinValueS = "0";
            timer = 0;
            fsum = 0f;
            // The boxes show these string properties of MainWindow.ls, and the worker changes the
            // properties, never the boxes.
            this.txtAver.DataBindings.Add("Text", MainWindow.ls, "fAverValueS", true, DataSourceUpdateMode.OnPropertyChanged);
            this.txtMax.DataBindings.Add("Text", MainWindow.ls, "fMaxValueS", true, DataSourceUpdateMode.OnPropertyChanged);
            this.txtMin.DataBindings.Add("Text", MainWindow.ls, "fMinValueS", true, DataSourceUpdateMode.OnPropertyChanged);
            if (MainWindow.serialPort.IsOpen)
            {
                // Seeds the minimum with a live reading. With the seed "0", readings of 12 and 15
                // would leave the minimum at 0; seeded with 12, it reads 12.
                MainWindow.ls.fMinValueS = MainWindow.ls.Power.ToString();
                // Started after FormMonitor_Load, which makes the workbook and the Power series.
                this.Load += delegate { this.StartMonitor(); };
                // Start and Clear stay disabled while the automatic run goes on; the stop path
                // enables them again.
                this.btnStart.Enabled = false;
                this.btnClear.Enabled = false;
            }
        }

        private void BkgMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            // The loop ends only after CancelAsync, from the limit, the stop branch below, or the
            // form closing.
            while (!this.bkgMonitor.CancellationPending)
            {
                // 50000 matches the rows CreateExcel prefills; CreateReport needs the row to
                // exist.
                if (timer < 50000)
                {
                    // An empty box, or text that is not an integer, means 1 s.
                    if (!int.TryParse(this.txtMonitorTime.Text, out _))
                    {
                        this.interval = "1";
                    }
                    else
                    {
                        this.interval = this.txtMonitorTime.Text;
                    }
                    // For example, "5" gives 5000 ms.
                    MonitorInterval = Convert.ToInt32(this.interval) * 1000;
                    // A reading is taken only once strictly more than the interval has passed
                    // since the last one.
                    if ((Environment.TickCount - MainWindow.ls.MonitorTime) > MonitorInterval)
                    {
                        MainWindow.ls.MonitorTime = Environment.TickCount;
                        try
                        {
                            // The chart and the values bound to the text boxes are changed on the
                            // form's thread.
                            this.Invoke((MethodInvoker)delegate { this.chart1.Series["Power"].Points.AddXY(timer, MainWindow.ls.Power); });
                            // Writes the reading into sheet row timer + 2.
                            this.CreateReport(timer);
                            fsum += MainWindow.ls.Power;
                            this.Invoke((MethodInvoker)delegate
                            {
                                // For example, readings 10 and 20 give fsum 30 at timer 1, so the
                                // average is 30 / 2 = 15.
                                MainWindow.ls.fAverValueS = (fsum / (timer + 1)).ToString();
                                // The stored strings are parsed back with the current culture to
                                // compare against the new reading.
                                if (MainWindow.ls.Power > Convert.ToDouble(MainWindow.ls.fMaxValueS))
                                {
                                    MainWindow.ls.fMaxValueS = MainWindow.ls.Power.ToString();
                                }
                                if (MainWindow.ls.Power < Convert.ToDouble(MainWindow.ls.fMinValueS))
                                {
                                    MainWindow.ls.fMinValueS = MainWindow.ls.Power.ToString();
                                }
                            });
                            // Advanced only after every step succeeds; an exception skips it, so
                            // the next reading reuses the same row and X value.
                            timer++;
                        }
                        catch (Exception)
                        {
                        }
                        Thread.Sleep(20);
                    }
                }
                else
                {
                    // Reaching the limit stops as the Stop button does, with the summary and the
                    // workbook chart.
                    bstop = true;
                    // CancelAsync only sets CancellationPending, so the bstop block below still
                    // runs in this pass before the loop ends.
                    this.bkgMonitor.CancelAsync();
                }
                if (bstop)
                {
                    if (this.bkgMonitor != null)
                    {
                        // Uses timer and the statistic strings as they stand at this moment.
                        CreateChart();
                        // For the Stop button path, this ends the while loop after the current
                        // pass.
                        this.bkgMonitor.CancelAsync();
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.btnStart.Enabled = true;
                            this.btnClear.Enabled = true;
                            this.btnStop.Enabled = false;
                        });
                    }
                    // Cleared so that a later run does not stop at once.
                    bstop = false;
                }
            }
        }

        /// <summary>
        /// Runs after DoWork returns, however it ended, including by the form closing.
        /// </summary>
        private void BkgMonitor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MessageBox.Show("结束拷机监测！");
        }

        /// <summary>
        /// It only raises the flag, and the worker performs the stop.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            // Before the first start there is no worker, so the click does nothing.
            if (this.bkgMonitor != null)
            {
                bstop = true;
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // Clear is disabled during a run, so this reset happens while no worker writes.
            timer = 0;
            MainWindow.ls.fAverValueS = "0";
            MainWindow.ls.fMinValueS = "0";
            MainWindow.ls.fMaxValueS = "0";
            fsum = 0f;
            this.chart1.Series["Power"].Points.Clear();
            // Only column 0, the reading index, is reset in each prefilled row; column 1 keeps
            // older readings until new ones overwrite them.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                IWorkbook workbook = new XSSFWorkbook(stream);
                ISheet sheet = workbook.GetSheet("功率记录");
                for (int i = 0; i < 50000; i++)
                {
                    sheet.CreateRow(i + 2).CreateCell(0).SetCellValue(0.0);
                }
                // The workbook read from the first stream is written back through a second stream
                // that recreates the file.
                FileStream stream2 = new FileStream(path, FileMode.Create);
                workbook.Write(stream2);
                stream2.Close();
                stream.Close();
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (MainWindow.serialPort.IsOpen)
            {
                // timer 0 means a fresh or cleared run; otherwise the run resumes and the
                // statistics and row numbering continue.
                if (timer == 0)
                {
                    MainWindow.ls.fMinValueS = MainWindow.ls.Power.ToString();
                }
                // Each start makes a new worker.
                this.StartMonitor();
                this.btnStart.Enabled = false;
                this.btnClear.Enabled = false;
                this.btnStop.Enabled = true;
            }
            else
            {
                MessageBox.Show("请连接串口！");
            }
        }

        private void chart1_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FormMonitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels without raising bstop, so closing writes no statistics or chart into the
            // workbook.
            if (this.bkgMonitor != null)
            {
                this.bkgMonitor.CancelAsync();
            }
        }

        private void FormMonitor_Load(object sender, EventArgs e)
        {
            // InitializeComponent already subscribes this handler, so it runs twice per resize.
            // Because the scaling always starts from the stored tags, both runs give the same
            // layout.
            this.Resize += new EventHandler(this.FormMonitor_Resize);
            X = this.Width;
            Y = this.Height;
            // Tags must be recorded before the first scaling, which reads them.
            this.setTag(this);
            // Sets path, which every workbook method depends on.
            this.CreateExcel();
            this.chart1.Titles.Add("功率监测");
            // Needs at least 16 Range nodes in LimitRange.xml.
            this.chart1.ChartAreas[0].AxisY.Minimum = ChartMin[15];
            this.chart1.ChartAreas[0].AxisY.Maximum = ChartMax[15];
            this.chart1.ChartAreas[0].AxisX.MajorGrid.LineColor = Color.LightGray;
            this.chart1.ChartAreas[0].AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            this.chart1.ChartAreas[0].AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            this.chart1.ChartAreas[0].AxisY.MajorGrid.LineColor = Color.LightGray;
            // DoWork and btnClear look this series up by the name "Power".
            this.chart1.Series.Add("Power");
            this.chart1.Series["Power"].ChartType = SeriesChartType.Line;
            // This lets DoWork read txtMonitorTime from the worker thread without the cross-thread
            // exception.
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        private void FormMonitor_Resize(object sender, EventArgs e)
        {
            // X and Y are 0 before Load, so resizes during InitializeComponent skip scaling,
            // before any tags exist.
            if (X != 0 && Y != 0)
            {
                // For example, a width growing from 782 to 1173 gives newx = 1.5.
                float newx = (float)this.Width / X;
                float newy = (float)this.Height / Y;
                this.setControls(newx, newy, this);
            }
        }

        private void InitializeComponent()
        {
            ChartArea chartArea1 = new ChartArea();
            Legend legend1 = new Legend();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMonitor));
            this.chart1 = new Chart();
            this.btnStop = new Button();
            this.btnStart = new Button();
            this.btnClear = new Button();
            this.txtMonitorTime = new TextBox();
            this.label1 = new Label();
            this.txtAver = new TextBox();
            this.txtMax = new TextBox();
            this.label2 = new Label();
            this.txtMin = new TextBox();
            this.label3 = new Label();
            this.chart1.BeginInit();
            this.SuspendLayout();
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new Point(40, 85);
            this.chart1.Name = "chart1";
            this.chart1.Size = new Size(700, 350);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "chart1";
            this.chart1.Click += new EventHandler(this.chart1_Click);
            this.btnStop.Location = new Point(100, 455);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(75, 30);
            this.btnStop.TabIndex = 1;
            this.btnStop.Text = "停止";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            this.btnStart.Location = new Point(250, 455);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(75, 30);
            this.btnStart.TabIndex = 2;
            this.btnStart.Text = "开始";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            this.btnClear.Location = new Point(400, 455);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(75, 30);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "清除";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            this.txtMonitorTime.Location = new Point(665, 457);
            this.txtMonitorTime.Name = "txtMonitorTime";
            this.txtMonitorTime.Size = new Size(75, 25);
            this.txtMonitorTime.TabIndex = 4;
            this.txtMonitorTime.Text = "1";
            this.txtMonitorTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(40, 35);
            this.label1.Name = "label1";
            this.label1.Size = new Size(119, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Average Value:";
            this.txtAver.Location = new Point(165, 26);
            this.txtAver.Name = "txtAver";
            this.txtAver.ReadOnly = true;
            this.txtAver.Size = new Size(100, 25);
            this.txtAver.TabIndex = 6;
            this.txtMax.Location = new Point(396, 26);
            this.txtMax.Name = "txtMax";
            this.txtMax.ReadOnly = true;
            this.txtMax.Size = new Size(100, 25);
            this.txtMax.TabIndex = 8;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(272, 35);
            this.label2.Name = "label2";
            this.label2.Size = new Size(119, 15);
            this.label2.TabIndex = 7;
            this.label2.Text = "Maximum Value:";
            this.txtMin.Location = new Point(627, 26);
            this.txtMin.Name = "txtMin";
            this.txtMin.ReadOnly = true;
            this.txtMin.Size = new Size(100, 25);
            this.txtMin.TabIndex = 10;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(502, 35);
            this.label3.Name = "label3";
            this.label3.Size = new Size(119, 15);
            this.label3.TabIndex = 9;
            this.label3.Text = "Minimum Value:";
            this.AutoScaleDimensions = new SizeF(8f, 15f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(782, 503);
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtMax);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtAver);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMonitorTime);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.chart1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "FormMonitor";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "拷机监测";
            this.FormClosing += new FormClosingEventHandler(this.FormMonitor_FormClosing);
            this.Load += new EventHandler(this.FormMonitor_Load);
            this.Resize += new EventHandler(this.FormMonitor_Resize);
            this.chart1.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void setControls(float newx, float newy, Control cons)
        {
            foreach (Control control in cons.Controls)
            {
                // The Tag holds "width:height:left:top:fontsize" from setTag. Scaling from these
                // values, not the current ones, keeps repeated resizes from drifting.
                string[] strArray = control.Tag.ToString().Split(':');
                float num = Convert.ToSingle(strArray[0]) * newx;
                control.Width = (int)num;
                num = Convert.ToSingle(strArray[1]) * newy;
                control.Height = (int)num;
                num = Convert.ToSingle(strArray[2]) * newx;
                control.Left = (int)num;
                num = Convert.ToSingle(strArray[3]) * newy;
                control.Top = (int)num;
                // The font follows the height ratio alone; for example, size 9 at newy 2 becomes
                // 18.
                float size = Convert.ToSingle(strArray[4]) * newy;
                control.Font = new Font(control.Font.Name, size, control.Font.Style, control.Font.Unit);
                if (control.Controls.Count > 0)
                {
                    this.setControls(newx, newy, control);
                }
            }
        }

        private void setTag(Control cons)
        {
            foreach (Control control in cons.Controls)
            {
                // Written with current-culture formatting, which setControls reads back with the
                // same culture.
                control.Tag = control.Width.ToString() + ":" + control.Height + ":" + control.Left + ":" + control.Top + ":" + control.Font.Size;
                if (control.Controls.Count > 0)
                {
                    this.setTag(control);
                }
            }
        }

        private void StartMonitor()
        {
            // Replaces the field, so the loop's CancellationPending check and Stop act on the
            // newest worker.
            this.bkgMonitor = new BackgroundWorker();
            // CancelAsync throws without this.
            this.bkgMonitor.WorkerSupportsCancellation = true;
            this.bkgMonitor.DoWork += new DoWorkEventHandler(this.BkgMonitor_DoWork);
            this.bkgMonitor.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BkgMonitor_RunWorkerCompleted);
            this.bkgMonitor.RunWorkerAsync();
        }

        private void CreateExcel()
        {
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("功率记录");
            ICellStyle cellStyle = workbook.CreateCellStyle();
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = 12.0;
            font.FontName = "Times New Roman";
            font.Underline = FontUnderlineType.Single;
            cellStyle.SetFont(font);
            IFont font2 = workbook.CreateFont();
            font2.FontHeightInPoints = 12.0;
            font2.FontName = "Times New Roman";
            // The serial number goes into row 1, column 1, in the plain font2.
            ICell serialCell = sheet.CreateRow(1).CreateCell(1);
            XSSFRichTextString str = new XSSFRichTextString(MainWindow.ls.SerialNum);
            str.ApplyFont(0, MainWindow.ls.SerialNum.Length, font2);
            serialCell.SetCellValue(str);
            // Labels sit in columns 5, 7 and 9; CreateChart writes the values beside them in 6, 8
            // and 10.
            ICell averCell = sheet.GetRow(1).CreateCell(5);
            averCell.SetCellValue(new XSSFRichTextString("平均值："));
            ICell maxCell = sheet.GetRow(1).CreateCell(7);
            maxCell.SetCellValue(new XSSFRichTextString("最大值："));
            ICell minCell = sheet.GetRow(1).CreateCell(9);
            minCell.SetCellValue(new XSSFRichTextString("最小值："));
            // Prefills rows 2 to 50001, because CreateReport and CreateChart use GetRow, which
            // NPOI returns as null for rows never created.
            for (int i = 0; i < 50000; i++)
            {
                sheet.CreateRow(i + 2).CreateCell(0).SetCellValue(0.0);
            }
            for (int j = 0; j < 50000; j++)
            {
                sheet.GetRow(j + 2).CreateCell(1).SetCellValue(0.0);
            }
            // For example, a folder named by today's date under the current directory.
            path = Directory.GetCurrentDirectory() + @"//" + DateTime.Now.ToString("yyyy-MM-dd");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // FileMode.Create replaces a file with the same serial number from the same day.
            path = path + "//" + MainWindow.ls.SerialNum.Trim() + ".xlsx";
            FileStream stream = new FileStream(path, FileMode.Create);
            workbook.Write(stream);
            stream.Close();
        }

        private void CreateReport(int count)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // Each reading loads the whole 50000-row workbook and rewrites the file.
                IWorkbook workbook = new XSSFWorkbook(stream);
                ISheet sheet = workbook.GetSheet("功率记录");
                // For example, count 0 writes 1 and the power into row 2.
                sheet.GetRow(count + 2).CreateCell(0).SetCellValue(count + 1);
                sheet.GetRow(count + 2).CreateCell(1).SetCellValue(MainWindow.ls.Power);
                FileStream stream2 = new FileStream(path, FileMode.Create);
                workbook.Write(stream2);
                stream2.Close();
                stream.Close();
            }
        }

        private static void CreateChart()
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                IWorkbook workbook = new XSSFWorkbook(stream);
                ISheet sheet = workbook.GetSheet("功率记录");
                // The statistics are stored as the displayed strings, not as numbers.
                sheet.GetRow(1).CreateCell(6).SetCellValue(new XSSFRichTextString(MainWindow.ls.fAverValueS));
                sheet.GetRow(1).CreateCell(8).SetCellValue(new XSSFRichTextString(MainWindow.ls.fMaxValueS));
                sheet.GetRow(1).CreateCell(10).SetCellValue(new XSSFRichTextString(MainWindow.ls.fMinValueS));
                IDrawing drawing = sheet.CreateDrawingPatriarch();
                // The chart spans from column 3, row 3 to column 50, row 30.
                IClientAnchor anchor = drawing.CreateAnchor(0, 0, 0, 0, 3, 3, 50, 30);
                XSSFChart chart = drawing.CreateChart(anchor) as XSSFChart;
                IChartLegend legend = chart.GetOrCreateLegend();
                legend.Position = LegendPosition.Top;
                ILineChartData<double, double> data = chart.ChartDataFactory.CreateLineChartData<double, double>();
                IChartAxis bottomAxis = chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom);
                bottomAxis.IsVisible = true;
                IValueAxis leftAxis = chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left);
                leftAxis.Crosses = AxisCrosses.AutoZero;
                leftAxis.IsVisible = true;
                // Same limits as the on-screen chart's Y axis.
                leftAxis.Minimum = ChartMin[15];
                leftAxis.Maximum = ChartMax[15];
                // The range is inclusive. For example, timer = 10 gives rows 2 to 11, the ten
                // readings; with no reading it is row 2 alone.
                IChartDataSource<double> xs = NPOI.SS.UserModel.Charts.DataSources.FromNumericCellRange(sheet, new CellRangeAddress(2, 1 + Math.Max(timer, 1), 0, 0));
                IChartDataSource<double> ys = NPOI.SS.UserModel.Charts.DataSources.FromNumericCellRange(sheet, new CellRangeAddress(2, 1 + Math.Max(timer, 1), 1, 1));
                ILineChartSeries<double, double> series1 = data.AddSeries(xs, ys);
                series1.SetTitle("功率");
                chart.Plot(data, bottomAxis, leftAxis);
                FileStream stream2 = new FileStream(path, FileMode.Create);
                workbook.Write(stream2);
                stream2.Close();
                stream.Close();
            }
        }
    }
}
