/*
 * Lets the user load one foundation-pit cross-section from a .docx report, review it and store it
 * under the current project. Button_Click walks the Word body paragraphs for pit depth, ground
 * elevation, wall type and wall parameters, then has ParagraphParser fill the four
 * ObservableCollections bound to the soil, slope, reinforcement and support lists. Fields carry
 * the parsed type, depth, elevation, file path and wallParams from that read to
 * SaveProfileInfo_Click. The save handler validates the collections, inserts a profile row, then
 * stores child rows keyed by the new profile id. Profile names are checked for uniqueness within
 * the project on LostFocus and again when saving.
 */
using Microsoft.Win32;
using MyTool.sub_启明星信息导入;
using MyTool.Utils;
using Spire.Doc;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.IO;

namespace MyTool
{
    public partial class AddProfileInformation : Window
    {
        static AddProfileInformation()
        {
        }

        // 获取程序集所在目录
        private static string GetAssemblyDirectory()
        {
            // Tries three sources in turn: Assembly.Location, then CodeBase when Location is
            // empty, then the app domain's base directory when neither yields a directory. Any
            // exception along the way also ends at the base directory.
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string location = assembly.Location;

                if (string.IsNullOrEmpty(location))
                {
                    // 如果Location为空，尝试使用CodeBase
                    location = assembly.CodeBase;
                    if (location.StartsWith("file:///"))
                    {
                        location = location.Substring(8);
                    }
                }

                // GetDirectoryName returns null for a root path or an empty string, and the check
                // below catches that case.
                string directory = Path.GetDirectoryName(location);

                // 如果还是找不到，使用当前域的基础目录
                if (string.IsNullOrEmpty(directory))
                {
                    directory = AppDomain.CurrentDomain.BaseDirectory;
                }

                return directory;
            }
            catch
            {
                // 最后的降级方案
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }
        // 添加集合属性 - 类型安全的数据绑定
        public ObservableCollection<SoilLayer> SoilDataList { get; set; } // 土层表格数据集合
        /// <summary>
        /// Each constructor creates these collections once, and the shown code afterwards only
        /// clears and refills them. The lists are bound to these exact instances through
        /// ItemsSource, so assigning a new collection would leave a list showing the old one.
        /// </summary>
        public ObservableCollection<SlopeInfo> SlopeDataList { get; set; } // 坡度表格数据集合
        public ObservableCollection<ReinforcementInfo> RFDataList { get; set; } // 加固表格数据集合
        public ObservableCollection<ExtendedSupportingInfo> SupportDataList { get; set; } // 支撑表格数据集合

        // 添加SupportingInf列表更新方法
        private void UpdateSupportingListViewColumns()
        {
            // Rebuilds the support list's columns to match the support type. The three base
            // columns are kept and everything else is dropped. Type-specific columns are then
            // appended for concrete or steel supports. It runs after every support read, so the
            // columns follow the newly loaded rows.
            if (SupportingInf == null)
                return;

            // Only a GridView layout has columns to rebuild; any other view leaves the list
            // untouched.
            if (!(SupportingInf.View is GridView gridView))
                return;

            // 保存基本列的引用
            var baseColumns = new List<GridViewColumn>();
            // Base columns are recognised by header text alone, so renaming one of these headers
            // in the XAML means it is no longer kept here. They are collected in their existing
            // order.
            foreach (GridViewColumn column in gridView.Columns)
            {
                if (column.Header.ToString() == "深度(m)" ||
                    column.Header.ToString() == "标高(m)" ||
                    column.Header.ToString() == "类型")
                {
                    baseColumns.Add(column);
                }
            }

            // 清除现有列
            gridView.Columns.Clear();

            // 重新添加基本列
            foreach (var column in baseColumns)
            {
                // The same column objects are re-added, so they keep the width and binding they
                // had before the clear.
                gridView.Columns.Add(column);
            }

            // 如果没有数据，直接返回
            if (SupportDataList == null || SupportDataList.Count == 0)
                return;

            // 获取第一行的支撑类型（假设所有支撑类型相同）
            string supportType = SupportDataList[0].SupportType;

            // Only the first row decides the columns. With rows [混凝土, 钢支撑], the grade and section
            // columns appear and the steel row's diameter, thickness and count are not shown at
            // all. Any type string other than these two leaves just the base columns.
            if (supportType == "混凝土")
            {
                // Binding paths name ExtendedSupportingInfo properties; a misspelt path does not
                // throw and only leaves the cell empty.
                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "混凝土等级",
                    Width = 100,
                    DisplayMemberBinding = new System.Windows.Data.Binding("ConcreteGrade")
                });

                // StringFormat "{0}" prints the number with its default formatting and no unit.
                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "截面高度(mm)",
                    Width = 120,
                    DisplayMemberBinding = new System.Windows.Data.Binding("SectionHeight") { StringFormat = "{0}" }
                });

                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "截面宽度(mm)",
                    Width = 120,
                    DisplayMemberBinding = new System.Windows.Data.Binding("SectionWidth") { StringFormat = "{0}" }
                });
            }
            else if (supportType == "钢支撑")
            {
                // Steel columns replace, rather than join, the concrete ones, since only one
                // branch runs per rebuild.
                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "钢管直径(mm)",
                    Width = 120,
                    DisplayMemberBinding = new System.Windows.Data.Binding("SteelDiameter") { StringFormat = "{0}" }
                });

                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "钢管壁厚(mm)",
                    Width = 120,
                    DisplayMemberBinding = new System.Windows.Data.Binding("SteelWallThickness") { StringFormat = "{0}" }
                });

                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "根数",
                    Width = 80,
                    DisplayMemberBinding = new System.Windows.Data.Binding("Count") { StringFormat = "{0}" }
                });
            }
        }
        // 支撑参数字典
        private Dictionary<int, ConcreteSupportParams> concreteSupportParamsMap = new Dictionary<int, ConcreteSupportParams>();
        private Dictionary<int, CircularSteelSupportParams> steelSupportParamsMap = new Dictionary<int, CircularSteelSupportParams>();

        // 添加提取的挡墙类型成员变量
        private string extractedWallType = ""; // 存储从Word文件中提取的挡墙类型

        /// <summary>
        /// Set to true only after every soil layer has been stored, just before the window closes.
        /// The private setter lets code holding the window read the flag but not change it.
        /// </summary>
        public bool IsProfileSaved { get; private set; }

        // 添加新的字段存储从Word文件提取的参数
        private Dictionary<string, string> wallParams = new Dictionary<string, string>();

        // 添加成员变量存储数据库管理器和工程信息
        private SQLiteDatabaseManager databaseManager; // 数据库操作管理器
        private string currentProjectName; // 当前工程名称
        private string currentProjectPath; // 当前工程路径

        /// <summary>
        /// Used as the project scope for the name checks, the index lookup and every insert. The
        /// save handler treats -1 as having no project.
        /// </summary>
        private int currentProjectId; // 当前工程ID

        /// <summary>
        /// Assigned as soon as a file is picked, before the .docx check, and stored with the
        /// profile as its source path.
        /// </summary>
        private string currentFilePath = "";
        /// <summary>
        /// Reset to 0 at the start of each read and filled from paragraphs. It stays 0 unless an
        /// extraction call changes it, and it is saved into the profile row as is.
        /// </summary>
        private double foundationDepth = 0; // 基坑设计深度
        private double groundElevation = 0; // 地面标高

        /// <summary>
        /// Creates and binds the four collections. Unlike the four-argument constructor, it sets no
        /// project context and attaches no LostFocus name check.
        /// </summary>
        public AddProfileInformation()
        {
            InitializeComponent();
            // 初始化新的集合类
            SoilDataList = new ObservableCollection<SoilLayer>();
            // The collections must exist before ItemsSource is assigned below; binding null would
            // leave the lists with no source to observe.
            SlopeDataList = new ObservableCollection<SlopeInfo>();
            RFDataList = new ObservableCollection<ReinforcementInfo>();
            SupportDataList = new ObservableCollection<ExtendedSupportingInfo>();

            // 设置数据源
            SoilInf.ItemsSource = SoilDataList;
            SlopeInf.ItemsSource = SlopeDataList;
            ReinforcementInf.ItemsSource = RFDataList;
            SupportingInf.ItemsSource = SupportDataList;
        }

        // 带参数的构造函数 - 接收工程上下文信息
        public AddProfileInformation(string projectName, string projectPath,
                                   SQLiteDatabaseManager dbManager, int projectId)
        {
            // InitializeComponent must run first, since the ItemsSource assignments and the
            // LostFocus hook below use controls it creates.
            InitializeComponent();

            // 保存工程上下文信息
            currentProjectName = projectName;
            currentProjectPath = projectPath;
            // The manager is used as passed; nothing in this window opens or disposes it.
            databaseManager = dbManager;

            // 使用传入的工程ID（由配置页面传递）
            currentProjectId = projectId;

            // 初始化新的集合类
            SoilDataList = new ObservableCollection<SoilLayer>();
            SlopeDataList = new ObservableCollection<SlopeInfo>();
            RFDataList = new ObservableCollection<ReinforcementInfo>();
            SupportDataList = new ObservableCollection<ExtendedSupportingInfo>();

            // 设置数据源
            SoilInf.ItemsSource = SoilDataList;
            SlopeInf.ItemsSource = SlopeDataList;
            ReinforcementInf.ItemsSource = RFDataList;
            // After binding, rows added to or cleared from these collections show up in the lists
            // through the collections' change notifications.
            SupportingInf.ItemsSource = SupportDataList;

            // 添加剖面名称文本框验证事件
            ProfileNameTextBox.LostFocus += ProfileNameTextBox_LostFocus;
        }

        // 剖面名称文本框失去焦点时的验证
        private void ProfileNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The name is trimmed before the check, so " A1 " is looked up as "A1", the same way
            // the save handler reads it.
            var profileName = ProfileNameTextBox.Text.Trim();
            // An empty name is allowed, because saving then generates a timestamp name. Any red
            // border left from an earlier check is cleared.
            if (string.IsNullOrWhiteSpace(profileName))
            {
                ProfileNameTextBox.ToolTip = null;
                ProfileNameTextBox.BorderBrush = null;
                return;
            }

            // Only marks a taken name with a red border and tooltip. It neither blocks typing nor
            // saving, and the save handler checks the name again. If the lookup throws, the
            // current marking is left as it was.
            try
            {
                // 检查当前工程下是否已存在该剖面名称（项目范围内唯一）
                var isUnique = databaseManager.IsProfileNameUnique(currentProjectId, profileName);

                if (!isUnique)
                {
                    // 显示错误提示
                    ProfileNameTextBox.ToolTip = "该名称已被使用，请选择其他名称";
                    ProfileNameTextBox.BorderBrush = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    // 清除错误提示
                    ProfileNameTextBox.ToolTip = null;
                    ProfileNameTextBox.BorderBrush = null;
                }
            }
            catch (Exception)
            {
                // 静默处理验证错误，不影响用户体验
            }
        }

        /// <summary>
        /// Reads a chosen .docx in two passes. First it walks the body paragraphs itself to pick up
        /// pit depth, ground elevation, wall type and wall parameters. Then it passes the file path
        /// to ParagraphParser four times to fill the soil, slope, reinforcement and support
        /// collections. Every step is logged to a StringBuilder that is written beside the Word
        /// file, as &lt;name&gt;_debug.log on success or &lt;name&gt;_error.log when an exception
        /// reaches the outer catch.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 文件选择和加载
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // With Multiselect off, FileName holds exactly one path.
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "Word Files|*.docx";
            // ShowDialog returns false or null when cancelled, and only true proceeds, so
            // cancelling changes no state.
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                var selectedFile = openFileDialog.FileName;
                currentFilePath = selectedFile; // 保存文件路径用于存储

                // 添加详细的文件状态检查
                System.Text.StringBuilder debugWriter = new System.Text.StringBuilder();
                debugWriter.AppendLine("=== 文件信息检查 ===");
                debugWriter.AppendLine("文件路径: " + selectedFile);
                debugWriter.AppendLine("文件是否存在: " + File.Exists(selectedFile));
                // The length is read only when the file exists, so a missing file logs 0 bytes
                // instead of throwing.
                debugWriter.AppendLine("文件大小: " + (File.Exists(selectedFile) ? new FileInfo(selectedFile).Length : 0) + " 字节");
                debugWriter.AppendLine("文件扩展名: " + Path.GetExtension(selectedFile));

                // The filter can be bypassed by typing a name, so the extension is checked again
                // without regard to case. "Report.DOCX" passes, while "Report.doc" is rejected
                // before depth, elevation, type or the collections are touched.
                if (!selectedFile.EndsWith(".docx", StringComparison.OrdinalIgnoreCase))
                {
                    debugWriter.AppendLine("❌ 错误：只支持.docx格式文件");
                    MessageBox.Show(debugWriter.ToString(), "文件格式错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                debugWriter.AppendLine("✅ 文件格式检查通过");
                debugWriter.AppendLine();


                // 初始化基坑设计深度和地面标高的字段
                foundationDepth = 0; // 基坑设计深度
                // Both are reset on every read, so values from a previously loaded file cannot
                // survive into this one.
                groundElevation = 0; // 地面标高

                // 临时变量用于存储读取的数据
                string unitType = "";
                // The field gets the new type only near the end of a read that succeeds. Blanking
                // it here means a read that throws midway leaves the saved profile type as 默认类型.
                extractedWallType = ""; // 存储读取的挡墙类型

                // 清空并预先初始化参数字典
                wallParams.Clear();

                // 声明并初始化挡墙参数变量
                double piles = 0;
                // These locals are declared outside the paragraph loop and passed by ref to the
                // parser for every paragraph. Each keeps the last value left in it, and that value
                // is what the switch below copies into wallParams.
                double heights = 0;
                double pilediameter = 0;
                double pilecentre = 0;
                double halflen = 0;
                double camtersani = 0;
                double chanmter = 0;
                double chanlength = 0;
                double chanmter2 = 0;
                double chanmter3 = 0;
                string rectwu2 = "";
                string steelModel = "";
                string hSteel = "";
                double hhh = 0;
                string shigangban1 = "";
                string shigangban2 = "";
                double steelmterfang2 = 0;
                double hunningturu = 0;
                double wallhanboof69 = 0;
                double sheetPileSpacing = 0;
                double wallThickness = 0;
                double pipeOverlap = 0;
                double sheetThickness = 0;
                string gangbang2 = "";
                string gangbang = "";

                // Everything from opening the document to writing the debug log sits inside this
                // try. An exception anywhere in it skips the remaining reads and jumps to the
                // error-log branch. The collections are left in whatever state they had reached.
                try
                {
                    debugWriter.AppendLine("=== 开始读取Word文档 ===");
                    debugWriter.AppendLine($"时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                    debugWriter.AppendLine();

                    // 初始化参数变量
                    string parame1 = "";
                    // parame1 to parame19 receive the text stored under the matching _单位 keys and
                    // shown after each number. parame1 and parame2 belong to depth and elevation,
                    // and the rest to wall parameters. Like the numeric locals, they persist
                    // across paragraphs.
                    string parame2 = "";
                    string parame3 = "";
                    string parame4 = "";
                    string parame5 = "";
                    string parame6 = "";
                    string parame7 = "";
                    string parame8 = "";
                    string parame9 = "";
                    string parame10 = "";
                    string parame11 = "";
                    string parame12 = "";
                    string parame13 = "";
                    string parame14 = "";
                    string parame15 = "";
                    string parame16 = "";
                    string parame17 = "";
                    string parame18 = "";
                    string parame19 = "";

                    // The Spire.Doc document is disposed at the end of this block. The table
                    // readers further down open the file again by path instead of reusing this
                    // object.
                    using (Document doc = new Document())
                    {
                        doc.LoadFromFile(selectedFile);

                        debugWriter.AppendLine("✅ Document创建成功");
                        debugWriter.AppendLine("节总数: " + doc.Sections.Count);
                        debugWriter.AppendLine();

                        // 解析段落数据
                        debugWriter.AppendLine("=== 段落解析过程 ===");

                        // 统计所有段落
                        int totalParagraphs = 0;
                        // Only paragraphs directly under each section body are visited. Tables are
                        // child objects that are not Paragraph, so their text is not scanned in
                        // this pass.
                        foreach (Section section in doc.Sections)
                        {
                            foreach (DocumentObject obj in section.Body.ChildObjects)
                            {
                                if (obj is Paragraph paragraph)
                                {
                                    // The counter also counts blank paragraphs, so the numbers in
                                    // the log follow paragraph positions in the body.
                                    totalParagraphs++;
                                    string paragraphText = paragraph.Text;

                                    if (!string.IsNullOrWhiteSpace(paragraphText))
                                    {
                                        // Preview lines are cut to 100 characters. A 150-character
                                        // paragraph logs its first 100 characters followed by
                                        // "...".
                                        debugWriter.AppendLine($"段落 {totalParagraphs}: {paragraphText.Substring(0, Math.Min(100, paragraphText.Length))}{(paragraphText.Length > 100 ? "..." : "")}");

                                        // 解析段落数据
                                        try
                                        {
                                            debugWriter.AppendLine($"  正在解析: {paragraphText.Substring(0, Math.Min(50, paragraphText.Length))}");

                                            // 提取基坑设计深度和地面标高
                                            double prevFoundationDepth = foundationDepth;
                                            // Comparing values before and after the call lets the
                                            // log record only paragraphs where the depth or its
                                            // unit changed, e.g. 0 becoming 12.5. A later
                                            // paragraph giving the same value and unit adds no
                                            // line.
                                            string prevUnit1 = parame1;
                                            ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "基坑设计深度", ref foundationDepth, ref parame1);
                                            if (foundationDepth != prevFoundationDepth || parame1 != prevUnit1)
                                            {
                                                debugWriter.AppendLine($"    ✓ 提取到基坑设计深度: {foundationDepth} {parame1}");
                                            }

                                            // Elevation uses the same before/after comparison as
                                            // depth, with parame2 holding its unit.
                                            double prevGroundElevation = groundElevation;
                                            string prevUnit2 = parame2;
                                            ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "地面标高", ref groundElevation, ref parame2);
                                            if (groundElevation != prevGroundElevation || parame2 != prevUnit2)
                                            {
                                                debugWriter.AppendLine($"    ✓ 提取到地面标高: {groundElevation} {parame2}");
                                            }

                                            // 提取挡墙类型
                                            ParagraphParser.ExtractTextFromParagraph(paragraphText, "挡墙类型:", ref unitType);
                                            // unitType is declared outside the loop. The value it
                                            // holds after this call stays for later paragraphs,
                                            // unless a later call changes it, and keeps choosing
                                            // the switch case below.
                                            if (!string.IsNullOrEmpty(unitType))
                                            {
                                                debugWriter.AppendLine($"    ✓ 提取到挡墙类型: {unitType}");
                                            }

                                            // 根据挡墙类型提取特定参数
                                            switch (unitType)
                                            {
                                                // The type string must match a case exactly, and any
                                                // other value adds no wall parameters. A case writes
                                                // its keys on every paragraph it runs for, each time
                                                // from the current ref locals, so the final entries
                                                // hold the values the locals had after the last
                                                // paragraph. Numbers are stored as F2 text, e.g. 18
                                                // becomes "18.00", and units go under the same key
                                                // plus _单位.
                                                case "灌注桩":
                                                    // The key text passed here includes a colon and a
                                                    // trailing space ("桩长: "), unlike 顶标高 and the other
                                                    // numeric keywords.
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩长: ", ref piles, ref parame3);
                                                    wallParams["桩长"] = piles.ToString("F2");
                                                    wallParams["桩长_单位"] = parame3;
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "顶标高", ref heights, ref parame4);
                                                    wallParams["顶标高"] = heights.ToString("F2");
                                                    wallParams["顶标高_单位"] = parame4;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩径", ref pilediameter, ref parame5);
                                                    wallParams["桩径"] = pilediameter.ToString("F2");
                                                    wallParams["桩径_单位"] = parame5;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩间距", ref pilecentre, ref parame6);
                                                    wallParams["桩间距"] = pilecentre.ToString("F2");
                                                    wallParams["桩间距_单位"] = parame6;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "截水帷幕嵌入深度", ref halflen, ref parame7);
                                                    wallParams["截水帷幕嵌入深度"] = halflen.ToString("F2");
                                                    wallParams["截水帷幕嵌入深度_单位"] = parame7;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "截水帷幕桩径", ref camtersani, ref parame8);
                                                    wallParams["截水帷幕桩径"] = camtersani.ToString("F2");
                                                    wallParams["截水帷幕桩径_单位"] = parame8;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "截水帷幕搭接长度", ref chanmter, ref parame9);
                                                    wallParams["截水帷幕搭接长度"] = chanmter.ToString("F2");
                                                    wallParams["截水帷幕搭接长度_单位"] = parame9;

                                                    // The row count has no unit key and uses the default
                                                    // ToString, so 2 is stored as "2", not "2.00".
                                                    ParagraphParser.ExtractNumberFromParagraph(paragraphText, "截水帷幕排数", ref chanlength);
                                                    wallParams["截水帷幕排数"] = chanlength.ToString();
                                                    break;

                                                // The mixing wall shares the 桩长 and 顶标高 keys with
                                                // the other types but uses its own locals for
                                                // mixing-pile diameter and overlap. The text values
                                                // 型钢布置方式 and 型钢型号 are stored as read, with no unit
                                                // key.
                                                case "型钢水泥土搅拌墙":
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩长: ", ref piles, ref parame3);
                                                    wallParams["桩长"] = piles.ToString("F2");
                                                    wallParams["桩长_单位"] = parame3;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "顶标高", ref heights, ref parame4);
                                                    wallParams["顶标高"] = heights.ToString("F2");
                                                    wallParams["顶标高_单位"] = parame4;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "搅拌桩桩径", ref chanmter2, ref parame10);
                                                    wallParams["搅拌桩桩径"] = chanmter2.ToString("F2");
                                                    wallParams["搅拌桩桩径_单位"] = parame10;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "搅拌桩搭接长度", ref chanmter3, ref parame11);

                                                    wallParams["搅拌桩搭接长度"] = chanmter3.ToString("F2");
                                                    wallParams["搅拌桩搭接长度_单位"] = parame11;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "型钢布置方式:", ref rectwu2);
                                                    wallParams["型钢布置方式"] = rectwu2;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "型钢型号:", ref steelModel);

                                                    wallParams["型钢型号"] = steelModel;
                                                    break;

                                                // Beyond length and top elevation, HUW stores only
                                                // text values: the H-section, 板桩1 and 板桩2, none with
                                                // a unit key.
                                                case "HUW工法":
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩长: ", ref piles, ref parame3);
                                                    wallParams["桩长"] = piles.ToString("F2");
                                                    wallParams["桩长_单位"] = parame3;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "顶标高", ref heights, ref parame4);
                                                    wallParams["顶标高"] = heights.ToString("F2");
                                                    wallParams["顶标高_单位"] = parame4;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "H型钢:", ref hSteel);
                                                    wallParams["H型钢"] = hSteel;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "板桩1:", ref shigangban1);
                                                    wallParams["板桩1"] = shigangban1;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "板桩2:", ref shigangban2);

                                                    wallParams["板桩2"] = shigangban2;
                                                    break;

                                                // The gravity wall writes the same 搅拌桩桩径 and 搅拌桩搭接长度
                                                // keys as the mixing wall, but fills them from
                                                // different locals (hhh, steelmterfang2 with
                                                // parame12, parame13).
                                                case "重力式水泥土墙":
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩长: ", ref piles, ref parame3);
                                                    wallParams["桩长"] = piles.ToString("F2");
                                                    wallParams["桩长_单位"] = parame3;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "顶标高", ref heights, ref parame4);
                                                    wallParams["顶标高"] = heights.ToString("F2");
                                                    wallParams["顶标高_单位"] = parame4;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "搅拌桩桩径", ref hhh, ref parame12);
                                                    wallParams["搅拌桩桩径"] = hhh.ToString("F2");
                                                    wallParams["搅拌桩桩径_单位"] = parame12;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "搅拌桩搭接长度", ref steelmterfang2, ref parame13);
                                                    wallParams["搅拌桩搭接长度"] = steelmterfang2.ToString("F2");
                                                    wallParams["搅拌桩搭接长度_单位"] = parame13;
                                                    break;

                                                // The sheet-pile spacing goes under 桩间距, the same
                                                // key the bored-pile case uses, here filled from
                                                // sheetPileSpacing and parame15.
                                                case "钢板桩":
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩长: ", ref piles, ref parame3);
                                                    wallParams["桩长"] = piles.ToString("F2");
                                                    wallParams["桩长_单位"] = parame3;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "顶标高", ref heights, ref parame4);
                                                    wallParams["顶标高"] = heights.ToString("F2");
                                                    wallParams["顶标高_单位"] = parame4;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "钢板桩截面高度", ref wallhanboof69, ref parame14);
                                                    wallParams["钢板桩截面高度"] = wallhanboof69.ToString("F2");
                                                    wallParams["钢板桩截面高度_单位"] = parame14;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩间距", ref sheetPileSpacing, ref parame15);
                                                    wallParams["桩间距"] = sheetPileSpacing.ToString("F2");
                                                    wallParams["桩间距_单位"] = parame15;
                                                    break;

                                                // PLC/P-C writes the most keys: pile length, top
                                                // elevation, pipe diameter, wall thickness, sheet
                                                // count, sheet model text, sheet thickness and pipe
                                                // overlap. Every number gets a unit key, and the two
                                                // text values do not.
                                                case "PLC/P-C工法":
                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "桩长: ", ref piles, ref parame3);
                                                    wallParams["桩长"] = piles.ToString("F2");
                                                    wallParams["桩长_单位"] = parame3;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "顶标高", ref heights, ref parame4);
                                                    wallParams["顶标高"] = heights.ToString("F2");
                                                    wallParams["顶标高_单位"] = parame4;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "钢管桩直径", ref hunningturu, ref parame16);
                                                    wallParams["钢管桩直径"] = hunningturu.ToString("F2");
                                                    wallParams["钢管桩直径_单位"] = parame16;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "壁厚", ref wallThickness, ref parame17);
                                                    wallParams["壁厚"] = wallThickness.ToString("F2");
                                                    wallParams["壁厚_单位"] = parame17;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "钢板桩根数:", ref gangbang2);
                                                    wallParams["钢板桩根数"] = gangbang2;

                                                    ParagraphParser.ExtractTextFromParagraph(paragraphText, "钢板桩:", ref gangbang);

                                                    wallParams["钢板桩"] = gangbang;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "钢板桩厚度", ref sheetThickness, ref parame19);
                                                    wallParams["钢板桩厚度"] = sheetThickness.ToString("F2");
                                                    wallParams["钢板桩厚度_单位"] = parame19;

                                                    ParagraphParser.ExtractNumberWithUnitFromParagraph(paragraphText, "钢管桩搭接长度", ref pipeOverlap, ref parame18);
                                                    wallParams["钢管桩搭接长度"] = pipeOverlap.ToString("F2");
                                                    wallParams["钢管桩搭接长度_单位"] = parame18;
                                                    break;
                                            }

                                            // 提取排数和肋排数（通用规则）
                                            debugWriter.AppendLine($"    检查段落是否包含排数或肋排数数据");
                                            // The whole paragraph is logged here untruncated,
                                            // unlike the 100-character preview above.
                                            debugWriter.AppendLine($"    段落内容: {paragraphText}");

                                            // 调试：测试正则表达式
                                            var paishuRegex = new System.Text.RegularExpressions.Regex(@"(?<!肋)排数(\d+)[：:]\s*(\d+(\.\d+)?)[;；]?");
                                            // Row counts are read from every paragraph, whatever
                                            // the wall type. The pattern takes 排数, an index, a
                                            // full- or half-width colon, optional spaces and a
                                            // decimal number. The lookbehind (?<!肋) keeps 肋排数
                                            // entries out. "排数1：3；排数2: 2.5" gives 排数1 = "3" and
                                            // 排数2 = "2.5".
                                            var paishuMatches = paishuRegex.Matches(paragraphText);
                                            if (paishuMatches.Count > 0)
                                            {
                                                debugWriter.AppendLine($"    排数正则匹配结果: {paishuMatches.Count} 个匹配");
                                                foreach (System.Text.RegularExpressions.Match m in paishuMatches)
                                                {
                                                    string numStr = m.Groups[1].Value;
                                                    string valueStr = m.Groups[2].Value;
                                                    // Keys are built from the captured index, so a later
                                                    // paragraph with the same index overwrites the
                                                    // earlier value. Values stay as the matched text,
                                                    // with no unit key.
                                                    wallParams["排数" + numStr] = valueStr;
                                                    debugWriter.AppendLine($"    ✓ 提取到排数{numStr}: {valueStr}");
                                                }
                                            }

                                            // 同样处理肋排数
                                            var lepaishuRegex = new System.Text.RegularExpressions.Regex(@"肋排数(\d+)[：:]\s*(\d+(\.\d+)?)[;；]?");
                                            // Rib row counts use the same shape with a 肋 prefix.
                                            // "肋排数1:4" gives 肋排数1 = "4", and because of the
                                            // lookbehind above it is not also stored as 排数1.
                                            var lepaishuMatches = lepaishuRegex.Matches(paragraphText);
                                            if (lepaishuMatches.Count > 0)
                                            {
                                                debugWriter.AppendLine($"    肋排数正则匹配结果: {lepaishuMatches.Count} 个匹配");
                                                foreach (System.Text.RegularExpressions.Match m in lepaishuMatches)
                                                {
                                                    string numStr = m.Groups[1].Value;
                                                    string valueStr = m.Groups[2].Value;
                                                    wallParams["肋排数" + numStr] = valueStr;
                                                    debugWriter.AppendLine($"    ✓ 提取到肋排数{numStr}: {valueStr}");
                                                }
                                            }
                                        }
                                        catch (Exception paraEx)
                                        {
                                            // A failure inside one paragraph is logged and the
                                            // loop moves on, so one bad paragraph does not stop
                                            // the read.
                                            debugWriter.AppendLine($"  ❌ 段落解析错误: {paraEx.Message}");
                                        }
                                    }
                                }
                            }
                        }

                        debugWriter.AppendLine();
                        debugWriter.AppendLine("=== 解析结果 ===");
                        // These are the final values after all paragraphs, which may differ from
                        // the first occurrence in the document.
                        debugWriter.AppendLine($"基坑设计深度: {foundationDepth:F2} {parame1}");
                        debugWriter.AppendLine($"地面标高: {groundElevation:F2} {parame2}");
                        debugWriter.AppendLine($"挡墙类型: {unitType}");

                        if (wallParams.Count > 0)
                        {
                            debugWriter.AppendLine("详细参数:");
                            foreach (var param in wallParams)
                            {
                                debugWriter.AppendLine($"  {param.Key}: {param.Value}");
                            }
                        }
                    }

                    debugWriter.AppendLine();
                    debugWriter.AppendLine("=== 开始读取表格数据 ===");

                    // 更新信息显示
                    // 显示基坑设计深度和地面标高
                    var headerContent = new System.Text.StringBuilder();
                    // The summary leaves the unit out when none was captured. Depth 12.5 with unit
                    // "m" reads "基坑设计深度：12.50 m", and without a unit it reads "基坑设计深度：12.50".
                    headerContent.AppendLine($"基坑设计深度：{foundationDepth:F2}{(string.IsNullOrEmpty(parame1) ? "" : " " + parame1)}");
                    headerContent.AppendLine($"地面标高：{groundElevation:F2}{(string.IsNullOrEmpty(parame2) ? "" : " " + parame2)}");
                    headerContent.AppendLine($"挡墙类型：{unitType}");

                    // 显示其他提取的参数
                    if (wallParams.Count > 0)
                    {
                        headerContent.AppendLine("------ 详细参数 ------");
                        foreach (var param in wallParams)
                        {
                            // Unit entries are folded into their value's line rather than printed
                            // alone. 桩长 = "12.00" with 桩长_单位 = "m" shows "桩长: 12.00 m", while 排数1
                            // has no unit key and shows only its value.
                            if (!param.Key.EndsWith("_单位"))
                            {
                                var unitKey = param.Key + "_单位";
                                var unit = wallParams.ContainsKey(unitKey) ? wallParams[unitKey] : "";
                                headerContent.AppendLine($"{param.Key}: {param.Value}{(string.IsNullOrEmpty(unit) ? "" : " " + unit)}");
                            }
                        }
                    }

                    // The rich-text box is cleared first, so each read replaces the previous
                    // summary instead of appending to it.
                    FoundationInfo.Document.Blocks.Clear();
                    var infoParagraph = new System.Windows.Documents.Paragraph();
                    infoParagraph.Inlines.Add(new System.Windows.Documents.Run(headerContent.ToString()));
                    FoundationInfo.Document.Blocks.Add(infoParagraph);

                    // All four collections are emptied before the readers fill them, so a new read
                    // replaces the old rows, and the bound lists update as rows are cleared and
                    // added.
                    SoilDataList.Clear();
                    SlopeDataList.Clear();
                    RFDataList.Clear();
                    SupportDataList.Clear();

                    // 读取数据并存储到新集合
                    debugWriter.AppendLine("正在读取土层数据...");
                    // Each reader opens the Word file again from its path and adds rows to the
                    // given collection. The returned count is only logged and shown, never
                    // compared with the collection size.
                    int soilLayerCount = ParagraphParser.ReadFromWordGetSoilInf(selectedFile, SoilDataList);
                    debugWriter.AppendLine($"土层数据读取完成: {soilLayerCount} 条");

                    debugWriter.AppendLine("正在读取放坡数据...");
                    int slope = ParagraphParser.ReadFromWordGetSlopeInf(selectedFile, SlopeDataList);
                    debugWriter.AppendLine($"放坡数据读取完成: {slope} 条");

                    debugWriter.AppendLine("正在读取坑内加固数据...");
                    int reinforcement = ParagraphParser.ReadFromWordGetRFInf(selectedFile, RFDataList);
                    debugWriter.AppendLine($"坑内加固数据读取完成: {reinforcement} 条");

                    debugWriter.AppendLine("正在读取支撑数据...");
                    // 清空之前的数据
                    List<SupportingInfo> tempSupportingList = new List<SupportingInfo>();

                    // 各类支撑的具体参数
                    List<ConcreteSupportParams> concreteParamsList = new List<ConcreteSupportParams>();
                    // The reader fills the basic support list and the two parameter lists in one
                    // call, and its return value is used only for the log and message.
                    List<CircularSteelSupportParams> steelParamsList = new List<CircularSteelSupportParams>();
                    // 砼与钢支撑参数列表各自按该类支撑的先后顺序排列，下面按类型分别计数取用
                    int supporting = ParagraphParser.ReadFromWordGetSupportInf(selectedFile, tempSupportingList, concreteParamsList, steelParamsList);

                    // 将普通支撑信息转换为扩展支撑信息并添加到集合中
                    SupportDataList.Clear();
                    // The two indexes pair supports with parameter entries by order within each
                    // type. For types [混凝土, 钢支撑, 混凝土], the rows take concrete entry 0, steel entry
                    // 0 and concrete entry 1. A row whose list has run out keeps the default
                    // values for those properties.
                    int concreteIndex = 0;
                    int steelIndex = 0;
                    for (int i = 0; i < tempSupportingList.Count; i++)
                    {
                        var supportInfo = tempSupportingList[i];
                        // Only the six basic fields are copied here; the type-specific properties
                        // are set just below.
                        var extendedInfo = new ExtendedSupportingInfo
                        {
                            SupportingId = supportInfo.SupportingId,
                            ProfileId = supportInfo.ProfileId,
                            SupportType = supportInfo.SupportType,
                            SupportingDepth = supportInfo.SupportingDepth,
                            SupportingElevation = supportInfo.SupportingElevation,
                            CreatedTime = supportInfo.CreatedTime
                        };

                        // 根据支撑类型设置额外的属性
                        if (supportInfo.SupportType == "混凝土" && concreteIndex < concreteParamsList.Count)
                        {
                            var concreteParams = concreteParamsList[concreteIndex++];
                            extendedInfo.ConcreteGrade = concreteParams.ConcreteGrade;
                            extendedInfo.SectionHeight = concreteParams.Height;
                            extendedInfo.SectionWidth = concreteParams.Width;
                        }
                        else if (supportInfo.SupportType == "钢支撑" && steelIndex < steelParamsList.Count)
                        {
                            var steelParams = steelParamsList[steelIndex++];
                            extendedInfo.SteelDiameter = steelParams.Diameter;
                            extendedInfo.SteelWallThickness = steelParams.WallThickness;
                            extendedInfo.Count = steelParams.Count;
                        }

                        // Rows are added inside the loop. The column rebuild after the loop needs
                        // the first row in place, since it chooses columns from that row's type.
                        SupportDataList.Add(extendedInfo);
                    }
                    // 更新支撑表格列
                    UpdateSupportingListViewColumns();
                    debugWriter.AppendLine($"支撑数据读取完成: {supporting} 条");

                    debugWriter.AppendLine();
                    debugWriter.AppendLine("=== 读取完成 ===");
                    debugWriter.AppendLine($"土层参数: {soilLayerCount} 条");
                    debugWriter.AppendLine($"放坡信息: {slope} 条");
                    debugWriter.AppendLine($"坑内加固: {reinforcement} 条");
                    debugWriter.AppendLine($"支撑信息: {supporting} 条");
                    // 存储挡墙类型供存储按钮使用
                    extractedWallType = unitType;
                    // extractedWallType is assigned only here, after all four readers have
                    // returned, so the save handler uses a type only from a read that got this
                    // far.
                    debugWriter.AppendLine($"挡墙类型: {extractedWallType}");
                    // The message box is modal, so the debug log below is written only after the
                    // user dismisses it.
                    MessageBox.Show($"读取完成！\n土层参数: {soilLayerCount} 条\n放坡信息: {slope} 条\n坑内加固: {reinforcement} 条\n支撑信息: {supporting} 条" +
                        $"\n\n调试信息已保存到日志文件", "读取成功", MessageBoxButton.OK, MessageBoxImage.Information);

                    // 保存调试日志到文件
                    string debugFilePath = Path.Combine(Path.GetDirectoryName(selectedFile),
                        Path.GetFileNameWithoutExtension(selectedFile) + "_debug.log");
                    // The log goes beside the Word file as <name>_debug.log, and File.WriteAllText
                    // replaces any earlier file of that name. IO and permission failures while
                    // writing are ignored, so the read still counts as done.
                    try
                    {
                        File.WriteAllText(debugFilePath, debugWriter.ToString());
                    }
                    catch (Exception logEx) when (logEx is IOException || logEx is UnauthorizedAccessException)
                    {
                        // 日志写入失败不影响读取结果
                    }
                }
                catch (Exception ex)
                {
                    // The error log holds everything written so far plus the exception details,
                    // including one level of inner exception.
                    debugWriter.AppendLine();
                    debugWriter.AppendLine("=== 发生错误 ===");
                    debugWriter.AppendLine($"错误时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                    debugWriter.AppendLine($"错误类型: {ex.GetType().Name}");
                    debugWriter.AppendLine($"错误消息: {ex.Message}");
                    debugWriter.AppendLine($"错误源: {ex.Source}");
                    debugWriter.AppendLine($"堆栈跟踪: {ex.StackTrace}");
                    if (ex.InnerException != null)
                    {
                        debugWriter.AppendLine();
                        debugWriter.AppendLine($"内部异常:");
                        debugWriter.AppendLine($"类型: {ex.InnerException.GetType().Name}");
                        debugWriter.AppendLine($"消息: {ex.InnerException.Message}");
                        debugWriter.AppendLine($"堆栈: {ex.InnerException.StackTrace}");
                    }

                    // 保存错误日志到文件（而不是桌面）
                    string errorFilePath = Path.Combine(Path.GetDirectoryName(selectedFile),
                        Path.GetFileNameWithoutExtension(selectedFile) + "_error.log");
                    // Written beside the Word file as <name>_error.log, replacing any earlier one.
                    // Only IO and permission failures while writing are caught here.
                    try
                    {
                        File.WriteAllText(errorFilePath, debugWriter.ToString());
                    }
                    catch (Exception logEx) when (logEx is IOException || logEx is UnauthorizedAccessException)
                    {
                        // 日志写入失败时仍显示错误信息
                    }

                    MessageBox.Show($"读取文档发生错误：\n{ex.Message}\n\n详细错误信息已保存到：{errorFilePath}\n\n请检查日志文件以获取更多信息。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        // 新增：保存剖面信息按钮点击事件
        private void SaveProfileInfo_Click(object sender, RoutedEventArgs e)
        {
            // Saves in a fixed order. It validates the name, the soil, slope, support and
            // reinforcement rows and the project context. It then inserts the profile row to get
            // its id, stores the child rows keyed by that id, and finally stores wall parameters
            // and the project's modified time. Any exception from validation or storage ends in
            // the catch at the bottom.
            try
            {
                // 验证剖面名称唯一性
                var profileName = ProfileNameTextBox.Text.Trim();
                // An empty name skips this check, because a timestamp name is generated further
                // down.
                if (!string.IsNullOrWhiteSpace(profileName) &&
                    !databaseManager.IsProfileNameUnique(currentProjectId, profileName))
                {
                    MessageBox.Show($"剖面名称 '{profileName}' 已存在，请选择一个唯一的名称！", "名称重复", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Focus goes back to the name box so the user can change the name straight
                    // away.
                    ProfileNameTextBox.Focus();
                    return;
                }

                // 验证数据是否存在
                if (SoilDataList == null || SoilDataList.Count == 0)
                {
                    MessageBox.Show("没有土层信息可以存储！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 验证所有数据字段必须有值
                // 1. 验证土层数据
                foreach (var soil in SoilDataList)
                {
                    // Validation stops at the first failing row with one message. Soil rows need a
                    // number and a type, thickness and density above 0, and cohesion and friction
                    // angle of 0 or more. So 0 cohesion passes but 0 thickness does not.
                    if (string.IsNullOrWhiteSpace(soil.LayerNo))
                    {
                        MessageBox.Show("土层编号不能为空！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(soil.SoilType))
                    {
                        MessageBox.Show($"土层编号 {soil.LayerNo} 的土层类型不能为空！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (soil.SoilThickness <= 0)
                    {
                        MessageBox.Show($"土层编号 {soil.LayerNo} 的土层厚度必须大于0！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (soil.SoilDensity <= 0)
                    {
                        MessageBox.Show($"土层编号 {soil.LayerNo} 的土层密度必须大于0！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (soil.Soil_C < 0)
                    {
                        MessageBox.Show($"土层编号 {soil.LayerNo} 的土层粘聚力不能为负数！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (soil.Soil_fai < 0)
                    {
                        MessageBox.Show($"土层编号 {soil.LayerNo} 的土层内摩擦角不能为负数！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // 2. 验证放坡信息（如果有）
                if (SlopeDataList != null && SlopeDataList.Count > 0)
                {
                    // Slope rows are optional, but every row present needs a height above 0. Width
                    // and platform width may be 0.
                    foreach (var slope in SlopeDataList)
                    {
                        if (slope.SlopeHeight <= 0)
                        {
                            MessageBox.Show("放坡信息的坡高必须大于0！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (slope.SlopeWidth < 0)
                        {
                            MessageBox.Show("放坡信息的坡宽不能为负数！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (slope.PlatformWidth < 0)
                        {
                            MessageBox.Show("放坡信息的台宽不能为负数！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                // 3. 验证支撑信息（如果有）
                if (SupportDataList != null && SupportDataList.Count > 0)
                {
                    // Only depth is checked for supports. Type-specific values such as steel
                    // diameter or section width pass unchecked.
                    foreach (var support in SupportDataList)
                    {
                        if (support.SupportingDepth < 0)
                        {
                            MessageBox.Show("支撑信息的深度不能为负数！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                // 4. 验证加固信息（如果有）
                if (RFDataList != null && RFDataList.Count > 0)
                {
                    // Reinforcement rows need a depth of 0 or more and a thickness and width above
                    // 0. An empty list skips these checks and stores nothing.
                    foreach (var rf in RFDataList)
                    {
                        if (rf.ReinforcementDepth < 0)
                        {
                            MessageBox.Show("加固信息的深度不能为负数！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (rf.ReinforcementThickness <= 0)
                        {
                            MessageBox.Show("加固信息的厚度必须大于0！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (rf.ReinforcementWidth <= 0)
                        {
                            MessageBox.Show("加固信息的宽度必须大于0！", "验证错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                // 验证数据库连接和工程信息
                if (databaseManager == null || currentProjectId == -1)
                {
                    // -1 is the only id treated as no project; any other id, including 0, passes.
                    MessageBox.Show("没有有效的工程信息，无法存储土层数据！", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 生成剖面名称 - 优先使用用户输入的名称，否则使用时间
                string profileNameFinal = "";
                // A typed name is checked once more right before use. An empty name instead
                // becomes 剖面_ followed by the current time in yyyyMMdd_HHmmss form.
                if (!string.IsNullOrWhiteSpace(profileName))
                {
                    // 再次确认名称唯一
                    if (databaseManager.IsProfileNameUnique(currentProjectId, profileName))
                    {
                        profileNameFinal = profileName;
                    }
                    else
                    {
                        MessageBox.Show($"剖面名称 '{profileName}' 已存在，请选择一个唯一的名称！", "名称重复", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else
                {
                    // 自动生成时间戳名称
                    profileNameFinal = $"剖面_{DateTime.Now:yyyyMMdd_HHmmss}";
                }

                // A profile from a read with no recognised wall type is stored as 默认类型.
                string profileType = string.IsNullOrEmpty(extractedWallType) ? "默认类型" : extractedWallType;

                // 获取下一个排序索引
                int maxIndex = databaseManager.GetMaxProfileIndex(currentProjectId);
                // New profiles go after the project's existing ones: a maximum index of 3 gives 4.
                int profileIndex = maxIndex + 1;

                // 存储剖面信息（含基坑深度、地面标高和文件路径）到Profiles表
                int profileId = databaseManager.InsertProfile(
                    currentProjectId,
                    profileNameFinal,
                    profileType,
                    profileIndex,
                    foundationDepth,
                    groundElevation,
                    currentFilePath
                );

                // 存储土层数据到SoilLayers表，绑定到该剖面
                var soilLayers = SoilDataList.ToList();
                // InsertSoilLayers returns how many rows it stored. Further down, that number
                // decides whether the save is reported as complete.
                int soilStoredCount = databaseManager.InsertSoilLayers(profileId, soilLayers);

                // 存储放坡数据
                int slopeStoredCount = 0;
                if (SlopeDataList != null && SlopeDataList.Count > 0)
                {
                    var slopes = SlopeDataList.ToList();
                    // Slopes are inserted only when present, so the count stays 0 for profiles
                    // without slope rows.
                    slopeStoredCount = databaseManager.InsertSlopes(profileId, slopes);
                }

                // 存储支撑数据
                int supportingStoredCount = 0;
                if (SupportDataList != null && SupportDataList.Count > 0)
                {
                    // Supports are stored as plain SupportingInfo first, because the ids of the
                    // inserted rows are needed to store the type-specific parameter rows.
                    var basicSupportings = SupportDataList.Select(s => new SupportingInfo
                    {
                        SupportingId = s.SupportingId,
                        ProfileId = s.ProfileId,
                        SupportType = s.SupportType,
                        SupportingDepth = s.SupportingDepth,
                        SupportingElevation = s.SupportingElevation,
                        CreatedTime = s.CreatedTime
                    }).ToList();

                    var insertedIds = databaseManager.InsertSupportings(profileId, basicSupportings);
                    // The reported support count is the number of ids returned, not the size of
                    // SupportDataList.
                    supportingStoredCount = insertedIds.Count;

                    // 保存特定支撑类型的参数
                    for (int i = 0; i < insertedIds.Count && i < SupportDataList.Count; i++)
                    {
                        // Parameters are matched to ids by position, so this relies on
                        // InsertSupportings returning ids in the order of basicSupportings. The
                        // loop stops at the shorter of the two lists.
                        int supportId = insertedIds[i];
                        var extendedSupport = SupportDataList[i];

                        if (extendedSupport.SupportType == "混凝土")
                        {
                            // A concrete row with an empty grade gets no parameter row. Steel rows
                            // are always stored, with whatever diameter, thickness and count they
                            // hold.
                            if (!string.IsNullOrEmpty(extendedSupport.ConcreteGrade))
                            {
                                databaseManager.InsertConcreteSupportParams(
                                    supportId,
                                    extendedSupport.SectionHeight,
                                    extendedSupport.SectionWidth,
                                    extendedSupport.ConcreteGrade
                                );
                            }
                        }
                        else if (extendedSupport.SupportType == "钢支撑")
                        {
                            databaseManager.InsertCircularSteelSupportParams(
                                supportId,
                                extendedSupport.SteelDiameter,
                                extendedSupport.SteelWallThickness,
                                extendedSupport.Count
                            );
                        }
                    }
                }

                // 存储加固数据
                int reinforcementStoredCount = 0;
                if (RFDataList != null && RFDataList.Count > 0)
                {
                    var reinforcements = RFDataList.ToList();
                    // Reinforcement rows are passed as a list copy of the bound collection and
                    // bound to the new profile id.
                    reinforcementStoredCount = databaseManager.InsertReinforcements(profileId, reinforcements);
                }

                // 存储挡墙参数
                int wallParamsStoredCount = 0;
                if (wallParams != null && wallParams.Count > 0)
                {
                    // 标准化单位到米（用于数据库存储和内部计算）
                    UnitStandard.StandardizeParametersToMeters(wallParams);
                    // StandardizeParametersToMeters receives the same dictionary object that is
                    // then saved, so whatever it changes in that dictionary is what
                    // SaveWallParameters writes.
                    wallParamsStoredCount = databaseManager.SaveWallParameters(profileId, wallParams);
                }

                // 更新工程的最后修改时间
                databaseManager.UpdateProjectModifiedTime(currentProjectId);

                // 显示存储结果
                if (soilStoredCount == soilLayers.Count)
                {
                    // Only a full soil write counts as success. Optional sections are mentioned
                    // only when they had rows: 5 soil layers and 2 slopes give "…及 5 条土层信息，2
                    // 条放坡信息！".
                    string message = $"成功存储剖面 '{profileNameFinal}' 及 {soilStoredCount} 条土层信息";
                    if (SlopeDataList != null && SlopeDataList.Count > 0)
                    {
                        message += $"，{slopeStoredCount} 条放坡信息";
                    }
                    if (SupportDataList != null && SupportDataList.Count > 0)
                    {
                        message += $"，{supportingStoredCount} 条支撑信息";
                    }
                    if (RFDataList != null && RFDataList.Count > 0)
                    {
                        message += $"，{reinforcementStoredCount} 条加固信息";
                    }
                    if (wallParams != null && wallParams.Count > 0)
                    {
                        message += $"，{wallParamsStoredCount} 个挡墙参数";
                    }
                    message += "！";
                    // The window closes only after the user dismisses this message and
                    // IsProfileSaved has been set.
                    MessageBox.Show(message, "成功", MessageBoxButton.OK, MessageBoxImage.Information);

                    // 标记剖面已保存
                    IsProfileSaved = true;

                    // 保存成功后关闭窗口
                    Close();
                }
                else
                {
                    // After a partial soil write, the window stays open and IsProfileSaved stays
                    // false, although the profile row and the other rows were already inserted
                    // above.
                    MessageBox.Show($"部分土层信息存储失败！成功 {soilStoredCount}/{soilLayers.Count} 条", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from any lookup or insert end here, and the window stays open.
                MessageBox.Show($"存储土层信息时发生错误：\n{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Empties the four bound collections and the summary box. wallParams, extractedWallType,
        /// foundationDepth, groundElevation and currentFilePath keep their values until the next
        /// read resets them. A save with the emptied soil list stops at the empty-soil check.
        /// </summary>
        private void CancelProfileInfo_Click(object sender, RoutedEventArgs e)
        {
            // 清空数据集合
            SoilDataList.Clear();
            SlopeDataList.Clear();
            RFDataList.Clear();
            SupportDataList.Clear();
            FoundationInfo.Document.Blocks.Clear();
            // 显示取消信息
            MessageBox.Show("已清空所有信息！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
