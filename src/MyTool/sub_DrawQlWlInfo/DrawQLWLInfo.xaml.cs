/*
 * Shows a dialog that lists one project's component records from the SQLite manager, displays the
 * selected record's fields and parameters in the ComponentInfo rich text box, and copies its b, h
 * and concrete-grade parameters into text boxes. Callers read those boxes through the public
 * properties after the dialog closes. Loading is deferred: Loaded shows a loading state and starts
 * a 100 ms one-shot timer whose tick runs the query, so the window can render first. The ListView
 * is bound to the shared components collection, which every load clears and refills. Only the
 * two-argument constructor stores a data source and hooks Loaded; the parameterless one loads
 * nothing.
 */
using MyTool.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace MyTool.sub_DrawQlWlInfo
{
    public partial class DrawQLWLInfo : Window
    {
        /// <summary>
        /// Set only by the two-argument constructor; LoadComponentsData reports an error instead of
        /// querying when it is null.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;
        /// <summary>
        /// A value of -1 means no project is selected, and LoadComponentsData then shows an error
        /// instead of querying.
        /// </summary>
        private int currentProjectId;
        /// <summary>
        /// Bound as the ListView's ItemsSource in the constructor, so Clear and Add here update the
        /// visible list directly.
        /// </summary>
        private ObservableCollection<MilevelComponentInfo> components;
        /// <summary>
        /// One-shot timer: Loaded starts it, and the first Tick stops it before loading, which
        /// delays the query by about 100 ms.
        /// </summary>
        private DispatcherTimer loadingTimer;



        /// <summary>
        /// 用户输入的图块名称
        /// </summary>
        public string BlockName => (FindName("BlockNameTextBox") as TextBox)?.Text ?? "";



        /// <summary>
        /// 用户输入的地坪标高
        /// </summary>
        public string GroundElevation => (FindName("GroundElevationTextBox") as TextBox)?.Text ?? "";
        /// <summary>
        /// Filled by ImportDataButton_Click from either concrete-grade parameter key, or emptied
        /// when neither key exists; returns an empty string if the text box is not found.
        /// </summary>
        public string ConcreteGrade => (FindName("ConcreteGradeTextBox") as TextBox)?.Text ?? "";

        /// <summary>
        /// 图块宽度
        /// </summary>
        public double Width
        {
            get
            {
                // Parses the block-name box, which ImportDataButton_Click fills with the b
                // parameter: text such as 300 gives 300.0, and empty or non-numeric text gives 0.
                if (double.TryParse(BlockName, out double width))
                {
                    return width;
                }
                return 0;
            }
        }

        /// <summary>
        /// 图块高度
        /// </summary>
        public double Height
        {
            get
            {
                // Parses the ground-elevation box, which ImportDataButton_Click fills with the h
                // parameter; unparsable or empty text gives 0.
                if (double.TryParse(GroundElevation, out double height))
                {
                    return height;
                }
                return 0;
            }
        }

        // 图块名称前缀
        private string blockNamePrefix;

        // 设置图块名称前缀
        public void SetBlockNamePrefix(string prefix)
        {
            // The prefix is only stored here and takes effect on the next SetDefaultBlockName
            // call, so set the prefix first.
            blockNamePrefix = prefix;
        }

        // 设置默认的图块名称
        public void SetDefaultBlockName()
        {
            try
            {
                // With the default prefix QLWL and a selected component named L1, the box becomes
                // QLWLL1. With no selection, no components or an exception, it becomes QLWL1.
                if (components != null && components.Count > 0)
                {
                    // 获取当前选择的组件，如果没有选择则使用默认的1
                    MilevelComponentInfo selectedComponent = ComponentListView.SelectedItem as MilevelComponentInfo;
                    if (selectedComponent != null)
                    {
                        BlockNameTextBox.Text = blockNamePrefix + selectedComponent.ComponentName;
                    }
                    else
                    {
                        BlockNameTextBox.Text = blockNamePrefix + "1";
                    }
                }
                else
                {
                    // 如果组件数据为空，使用默认的1
                    BlockNameTextBox.Text = blockNamePrefix + "1";
                }
            }
            catch (Exception)
            {
                // 如果出错，使用默认的1
                BlockNameTextBox.Text = blockNamePrefix + "1";
            }
        }

        public DrawQLWLInfo()
        {
            InitializeComponent();
            // The collection must exist before it is bound and before any load. The timer is
            // created here but not started.
            components = new ObservableCollection<MilevelComponentInfo>();
            ComponentListView.ItemsSource = components;
            InitializeLoadingTimer();
            // 初始化默认前缀
            blockNamePrefix = "QLWL";
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls, the binding and the timer
        /// exist before the data source is stored and Loaded is hooked.
        /// </summary>
        public DrawQLWLInfo(SQLiteDatabaseManager dbManager, int projectId) : this()
        {
            databaseManager = dbManager;
            currentProjectId = projectId;
            this.Loaded += DrawQLWLInfo_Loaded;
        }

        private void InitializeLoadingTimer()
        {
            loadingTimer = new DispatcherTimer();
            loadingTimer.Interval = TimeSpan.FromMilliseconds(100);
            loadingTimer.Tick += LoadingTimer_Tick;
        }

        private void LoadingTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the load run once per Start instead of every 100 ms.
            loadingTimer.Stop();
            LoadComponentsData();
        }

        private void DrawQLWLInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Disables both controls until LoadComponentsData re-enables them, either after a
            // successful load, on empty data, or in ShowErrorMessage.
            ShowLoadingState();
            loadingTimer.Start();
        }

        private void ShowLoadingState()
        {
            ComponentListView.IsEnabled = false;
            ComponentInfo.IsEnabled = false;
            RichTextBoxHelper.ShowLoading(ComponentInfo, "正在加载理正组件数据，请稍候...");
        }

        private void LoadComponentsData()
        {
            try
            {
                if (databaseManager == null)
                {
                    ShowErrorMessage("数据库连接未初始化");
                    return;
                }

                // 检查当前项目ID是否为-1（未选择项目）
                if (currentProjectId == -1)
                {
                    ShowErrorMessage("未选择项目");
                    return;
                }

                // 使用当前项目ID加载当前项目的理正组件数据
                DataTable componentsTable = databaseManager.GetMilevelComponents(currentProjectId);

                // 清空现有数据
                components.Clear();

                // The list has already been cleared above, so a reload that returns null or zero
                // rows leaves it empty rather than stale, and the empty message is shown with both
                // controls enabled.
                if (componentsTable == null || componentsTable.Rows.Count == 0)
                {
                    ShowEmptyDataMessage();
                    return;
                }

                foreach (DataRow row in componentsTable.Rows)
                {
                    // Convert.ToInt32 throws on DBNull or non-numeric ids, which aborts the loop
                    // into the catch. FilePath is optional and becomes empty when the column is
                    // absent.
                    MilevelComponentInfo component = new MilevelComponentInfo
                    {
                        ComponentId = Convert.ToInt32(row["ComponentId"]),
                        ComponentIndex = Convert.ToInt32(row["ComponentIndex"]),
                        ComponentName = row["ComponentName"].ToString(),
                        ComponentType = row["ComponentType"].ToString(),
                        CreatedTime = row["CreatedTime"].ToString(),
                        FilePath = row.Table.Columns.Contains("FilePath") ? row["FilePath"].ToString() : ""
                    };

                    components.Add(component);
                }

                // 启用UI控件
                ComponentListView.IsEnabled = true;
                ComponentInfo.IsEnabled = true;

                // 显示数据加载完成信息
                Paragraph successParagraph = new Paragraph();
                // Replaces the loading text with a count of the rows added; for example, 3 rows
                // produce a message containing 3.
                successParagraph.Inlines.Add(new Run($"数据加载成功！共加载 {components.Count} 条理正组件记录。"));

                ComponentInfo.Document.Blocks.Clear();
                ComponentInfo.Document.Blocks.Add(successParagraph);
            }
            catch (Exception ex)
            {
                ShowErrorMessage($"加载数据失败：{ex.Message}");
            }
        }

        private void ShowEmptyDataMessage()
        {
            // 启用UI控件
            ComponentListView.IsEnabled = true;
            ComponentInfo.IsEnabled = true;

            // 显示无数据信息
            RichTextBoxHelper.ShowEmpty(ComponentInfo, "当前项目没有理正组件数据。请先在AddMileVelInformation界面导入数据。");
        }

        /// <summary>
        /// Shared by the missing-database, no-project and exception paths. The list stays disabled
        /// so nothing can be selected, while the info box shows the error and a modal box repeats
        /// it.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            // 启用ComponentInfo，保持ComponentListView禁用
            ComponentListView.IsEnabled = false;
            ComponentInfo.IsEnabled = true;

            // 显示错误信息
            RichTextBoxHelper.ShowError(ComponentInfo, message);
            MessageBox.Show(message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ComponentListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MilevelComponentInfo selectedComponent = ComponentListView.SelectedItem as MilevelComponentInfo;

                // SelectedItem is null when the selection is cleared, for example by
                // components.Clear during a reload; the details box then keeps its current text.
                if (selectedComponent != null)
                {
                    LoadComponentDetails(selectedComponent);
                }
            }
            catch (Exception)
            {
                // 静默处理异常
            }
        }

        /// <summary>
        /// Builds one paragraph of header lines, lets LoadComponentParameters append to it, then
        /// replaces the whole document. Any failure replaces the document with a single error line.
        /// </summary>
        private void LoadComponentDetails(MilevelComponentInfo component)
        {
            try
            {
                // 构建详情文本
                Paragraph paragraph = new Paragraph();

                paragraph.Inlines.Add(new Run($"组件编号：{component.ComponentName}\n"));
                paragraph.Inlines.Add(new Run($"组件类型：{component.ComponentType}\n"));
                paragraph.Inlines.Add(new Run($"创建时间：{component.CreatedTime}\n"));

                // The file-path line appears only when FilePath is non-empty, for example not when
                // the column was absent at load time.
                if (!string.IsNullOrEmpty(component.FilePath))
                {
                    paragraph.Inlines.Add(new Run($"文件路径：{component.FilePath}\n"));
                }

                // 加载并显示参数详情
                LoadComponentParameters(component.ComponentId, paragraph);

                ComponentInfo.Document.Blocks.Clear();
                ComponentInfo.Document.Blocks.Add(paragraph);
            }
            catch (Exception ex)
            {
                Paragraph errorParagraph = new Paragraph();
                errorParagraph.Inlines.Add(new Run($"加载组件详情失败：{ex.Message}"));
                ComponentInfo.Document.Blocks.Clear();
                ComponentInfo.Document.Blocks.Add(errorParagraph);
            }
        }

        /// <summary>
        /// Appends to the caller's paragraph rather than to the document. Failures are written
        /// inline instead of thrown, so the header lines still show.
        /// </summary>
        private void LoadComponentParameters(int componentId, Paragraph paragraph)
        {
            try
            {
                // 加载组件参数
                Dictionary<string, string> parameters = databaseManager.GetMilevelComponentParams(componentId);

                // A null dictionary throws here, and the catch reports it as a parameter-loading
                // failure.
                if (parameters.Count > 0)
                {
                    paragraph.Inlines.Add(new Run("\n组件参数：\n"));

                    foreach (var param in parameters)
                    {
                        string displayText = FormatParameterDisplay(param.Key, param.Value);
                        paragraph.Inlines.Add(new Run($"  - {displayText}\n"));
                    }
                }
                else
                {
                    paragraph.Inlines.Add(new Run("\n组件参数：无\n"));
                }
            }
            catch (Exception ex)
            {
                paragraph.Inlines.Add(new Run($"\n组件参数加载失败：{ex.Message}\n"));
            }
        }

        /// <summary>
        /// Keys are lowercased before matching, so a key B with value 400 gets the width label and
        /// becomes a line ending in 400 mm. Unknown keys print as key: value.
        /// </summary>
        private string FormatParameterDisplay(string paramKey, string paramValue)
        {
            // 根据参数名称提供更友好的显示格式
            switch (paramKey.ToLower())
            {
                case "b":
                    return $"宽度 b: {paramValue} mm";
                case "h":
                    return $"高度 h: {paramValue} mm";
                // Both grade spellings share one label; these are the same two keys that
                // ImportDataButton_Click tries.
                case "砼强度等级":
                case "混凝土强度等级":
                    return $"砼强度等级: {paramValue}";
                case "纵筋等级":
                    return $"纵筋等级: {paramValue}";
                case "箍筋等级":
                    return $"箍筋等级: {paramValue}";
                case "纵筋配筋":
                    return $"纵筋配筋: {paramValue}";
                case "箍筋配筋":
                    return $"箍筋配筋: {paramValue}";
                default:
                    return $"{paramKey}: {paramValue}";
            }
        }

        /// <summary>
        /// Copies the selected component's parameters into the boxes read through Width, Height and
        /// ConcreteGrade. Unlike FormatParameterDisplay, the key lookup here is case-sensitive, so
        /// only lowercase b and h are imported.
        /// </summary>
        private void ImportDataButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 检查是否有选中的组件
                if (ComponentListView.SelectedItem == null)
                {
                    MessageBox.Show("请先在ListView中选择一条理正组件数据", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MilevelComponentInfo selectedComponent = ComponentListView.SelectedItem as MilevelComponentInfo;
                // SelectedItem was already known to be non-null here, so this branch catches an
                // item of another type.
                if (selectedComponent == null)
                {
                    MessageBox.Show("选中的数据格式不正确", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 加载选中组件的参数
                Dictionary<string, string> parameters = databaseManager.GetMilevelComponentParams(selectedComponent.ComponentId);

                if (parameters.Count > 0)
                {
                    // 导入宽度参数（优先使用参数中的b）
                    if (parameters.ContainsKey("b"))
                    {
                        // A missing b or h leaves that box's existing text unchanged. The
                        // concrete-grade box below is always overwritten, and becomes empty when
                        // neither key exists.
                        BlockNameTextBox.Text = parameters["b"];
                    }

                    // 导入高度参数（优先使用参数中的h）
                    if (parameters.ContainsKey("h"))
                    {
                        GroundElevationTextBox.Text = parameters["h"];
                    }

                    // 导入混凝土强度等级属性
                    // 尝试不同的参数名称
                    string concreteGrade = string.Empty;
                    // When both spellings exist, the first one wins.
                    if (parameters.ContainsKey("砼强度等级"))
                    {
                        concreteGrade = parameters["砼强度等级"];
                    }
                    else if (parameters.ContainsKey("混凝土强度等级"))
                    {
                        concreteGrade = parameters["混凝土强度等级"];
                    }

                    // 设置到新增的ConcreteGradeTextBox上
                    if (!string.IsNullOrEmpty(concreteGrade))
                    {
                        ConcreteGradeTextBox.Text = concreteGrade;
                    }
                    else
                    {
                        ConcreteGradeTextBox.Text = string.Empty;
                    }

                    MessageBox.Show("数据导入成功！", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // An empty parameter set changes no text box.
                    MessageBox.Show("该组件没有参数数据，无法导入", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"数据导入失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void DrawPlaneRennetixButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 检查是否有选中的组件
                if (ComponentListView.SelectedItem == null)
                {
                    MessageBox.Show("请先在ListView中选择一条理正组件数据", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MilevelComponentInfo selectedComponent = ComponentListView.SelectedItem as MilevelComponentInfo;
                if (selectedComponent == null)
                {
                    MessageBox.Show("选中的数据格式不正确", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                MessageBox.Show("数据导入成功！", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"数据导入失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return false. It requires the window to have
            // been opened with ShowDialog and throws otherwise.
            this.DialogResult = false;
            this.Close();
        }

        private void DrawQLWLButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true, the result after which callers can read BlockName,
            // GroundElevation, ConcreteGrade, Width and Height.
            this.DialogResult = true;
            this.Close();
        }


    }
}
