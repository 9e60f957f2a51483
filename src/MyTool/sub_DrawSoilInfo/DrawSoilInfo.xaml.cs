/*
 * Lets the user choose a profile of one project, view its soil layers and confirm them for
 * drawing, returning the layers through SelectedSoilLayers and DialogResult. Profile rows are read
 * on a worker thread, turned into ProfileInfo objects and handed to ProfileListView on the UI
 * thread. Selecting a profile fills BlockName and GroundElevation, then fetches that profile's
 * layers through a per-profile cache and shows them in SoilInf. The draw button takes the layers
 * from SoilInf and closes with true, while cancel closes with false; both empty the cache first.
 * IsLoading and LoadingMessage raise PropertyChanged, and the window is its own DataContext.
 */
using MyTool.Utils;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace MyTool.sub_DrawSoilInfo
{
    public partial class DrawSoilInfo : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Both fields are set once in the constructor and used by every database query in the
        /// window.
        /// </summary>
        private SQLiteDatabaseManager databaseManager;
        private int currentProjectId;

        // 数据缓存对象，避免重复读取
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SoilLayer>> soilLayerCache;

        // 加载状态属性
        private bool _isLoading;
        /// <summary>
        /// Raises PropertyChanged on every set, even if the value is unchanged, so bindings on this
        /// window refresh each time.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; OnPropertyChanged(nameof(IsLoading)); }
        }

        private string _loadingMessage;
        public string LoadingMessage
        {
            get { return _loadingMessage; }
            set { _loadingMessage = value; OnPropertyChanged(nameof(LoadingMessage)); }
        }

        /// <summary>
        /// Assigned only in the draw handler, just before the window closes with DialogResult true,
        /// so after a cancel it is still null.
        /// </summary>
        public System.Collections.Generic.List<SoilLayer> SelectedSoilLayers { get; private set; }

        // 属性字段
        private string _blockName;
        private string _groundElevation;

        public string BlockName
        {
            get { return _blockName; }
            set { _blockName = value; OnPropertyChanged(nameof(BlockName)); }
        }

        public string GroundElevation
        {
            get { return _groundElevation; }
            set { _groundElevation = value; OnPropertyChanged(nameof(GroundElevation)); }
        }

        // 实现INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 初始化剖面窗体
        /// </summary>
        /// <param name="dbManager">SQLite数据库管理器</param>
        /// <param name="projectId">项目ID</param>
        public DrawSoilInfo(SQLiteDatabaseManager dbManager, int projectId)
        {
            // Must run first, because it creates the named elements such as ProfileListView and
            // SoilInf that the later handlers use.
            InitializeComponent();

            databaseManager = dbManager;
            currentProjectId = projectId;

            // 初始化数据缓存
            soilLayerCache = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SoilLayer>>();

            // 设置窗体DataContext
            DataContext = this;

            // 窗口加载完成后再执行
            this.Loaded += async (s, e) =>
            {
                // LoadDataAsync catches its own exceptions, so this async void handler does not
                // let load errors escape.
                await LoadDataAsync();
            };
        }

        /// <summary>
        /// 异步加载数据
        /// </summary>
        public async System.Threading.Tasks.Task LoadDataAsync()
        {
            // The profile query runs on the thread pool. Awaiting it lets the window keep
            // responding while the loading flag and message are shown.
            try
            {
                IsLoading = true;
                LoadingMessage = "正在加载剖面信息...";

                // 在后台线程加载剖面数据
                await System.Threading.Tasks.Task.Run(() => LoadProfileData());

                LoadingMessage = "加载完成";
                // The 500 ms pause keeps the completion message visible before the loading flag is
                // cleared.
                await System.Threading.Tasks.Task.Delay(500); // 显示加载完成状态
                IsLoading = false;
            }
            catch (Exception ex)
            {
                // On failure the flag is cleared but LoadingMessage keeps its last text.
                IsLoading = false;
                System.Windows.MessageBox.Show("加载数据失败: " + ex.Message, "错误", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 加载剖面数据
        /// </summary>
        private void LoadProfileData()
        {
            try
            {
                // 加载剖面数据
                DataTable dtProfiles = databaseManager.GetProfilesByProject(currentProjectId);
                // The whole list is built on the worker thread and handed to the UI only once it
                // is complete.
                System.Collections.Generic.List<ProfileInfo> profiles = new System.Collections.Generic.List<ProfileInfo>();
                
                foreach (DataRow row in dtProfiles.Rows)
                {
                    // FoundationDepth and GroundElevation become 0 when their column is absent or
                    // DBNull. ProfileId and ProfileIndex have no such guard, and Convert.ToInt32
                    // on DBNull throws, which ends the whole load.
                    ProfileInfo profile = new ProfileInfo
                    {
                        ProfileId = Convert.ToInt32(row["ProfileId"]),
                        ProfileIndex = Convert.ToInt32(row["ProfileIndex"]),
                        ProfileName = row["ProfileName"].ToString(),
                        WallType = row["WallType"].ToString(),
                        FoundationDepth = row.Table.Columns.Contains("FoundationDepth") && row["FoundationDepth"] != DBNull.Value ? 
                            Convert.ToDouble(row["FoundationDepth"]) : 0,
                        GroundElevation = row.Table.Columns.Contains("GroundElevation") && row["GroundElevation"] != DBNull.Value ? 
                            Convert.ToDouble(row["GroundElevation"]) : 0
                    };
                    profiles.Add(profile);
                }
                
                // 在UI线程更新剖面列表
                this.Dispatcher.Invoke(() => 
                {
                    // WPF controls belong to the UI thread, so the assignment is marshalled there.
                    // Invoke blocks the worker until it is done.
                    ProfileListView.ItemsSource = profiles;
                });
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner one. LoadDataAsync catches it and
                // shows the combined message.
                throw new Exception("加载剖面数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 剖面选择变更事件
        /// </summary>
        private async void ProfileListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, SelectedItem is null and nothing changes, so the
                // text boxes keep the previous profile's values.
                ProfileInfo selectedProfile = ProfileListView.SelectedItem as ProfileInfo;
                if (selectedProfile != null)
                {
                    // 更新文本框
                    BlockName = "SI" + selectedProfile.ProfileName;
                    // Formats the value with three decimals, for example 12.5 becomes "12.500".
                    GroundElevation = selectedProfile.GroundElevation.ToString("F3");
                    
                    // 异步加载该剖面的土层信息
                    await LoadSoilLayersAsync(selectedProfile.ProfileId);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("加载土层信息失败: " + ex.Message, "错误", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 异步加载土层信息
        /// </summary>
        private async System.Threading.Tasks.Task LoadSoilLayersAsync(int profileId)
        {
            try
            {
                IsLoading = true;
                LoadingMessage = "正在加载土层信息...";

                // 在后台线程加载土层数据
                var soilLayers = await System.Threading.Tasks.Task.Run(() => GetSoilLayersWithCache(profileId));

                // Drops results that arrive after the selection has moved on. For example, the
                // user selects profile 3 and then profile 5 while profile 3 is loading: the result
                // for 3 comes back while 5 is selected, so it is not shown.
                ProfileInfo currentProfile = ProfileListView.SelectedItem as ProfileInfo;
                if (currentProfile == null || currentProfile.ProfileId != profileId)
                {
                    return;
                }
                
                // 在UI线程更新土层列表
                this.Dispatcher.Invoke(() =>
                {
                    // The code resumes on the UI thread after the await, so this Invoke runs
                    // inline. An empty list is cached as well, so selecting the same profile again
                    // shows the notice without querying the database again.
                    if (soilLayers != null && soilLayers.Count > 0)
                    {
                        SoilInf.ItemsSource = soilLayers;
                    }
                    else
                    {
                        SoilInf.ItemsSource = null;
                        System.Windows.MessageBox.Show("该剖面暂无土层信息", "提示", 
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                });

                LoadingMessage = "加载完成";
                await System.Threading.Tasks.Task.Delay(500); // 显示加载完成状态
                IsLoading = false;
            }
            catch (Exception ex)
            {
                IsLoading = false;
                System.Windows.MessageBox.Show("加载土层信息失败: " + ex.Message, "错误", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 获取土层信息（带缓存支持）
        /// </summary>
        /// <param name="profileId">剖面ID</param>
        /// <returns>土层信息列表</returns>
        private System.Collections.Generic.List<SoilLayer> GetSoilLayersWithCache(int profileId)
        {
            // Runs on the thread pool, and overlapping selections can reach it at once, so every
            // use of the dictionary is locked.
            try
            {
                // 检查缓存中是否已有数据
                lock (soilLayerCache)
                {
                    // The lock is released during the database query. Two calls for the same id
                    // can therefore both query, and the later store replaces the earlier one.
                    if (soilLayerCache.ContainsKey(profileId))
                    {
                        return soilLayerCache[profileId];
                    }
                }

                // 从数据库加载
                DataTable dtSoilLayers = databaseManager.GetSoilLayersByProfile(profileId);
                System.Collections.Generic.List<SoilLayer> soilLayers = new System.Collections.Generic.List<SoilLayer>();
                
                foreach (DataRow row in dtSoilLayers.Rows)
                {
                    // Only LayerId has a default of 0. The remaining columns are required, and a
                    // DBNull in any of them throws and is wrapped below.
                    SoilLayer layer = new SoilLayer
                    {
                        LayerId = row.Table.Columns.Contains("LayerId") && row["LayerId"] != DBNull.Value ? 
                            Convert.ToInt32(row["LayerId"]) : 0,
                        ProfileId = Convert.ToInt32(row["ProfileId"]),
                        LayerNo = row["LayerNo"].ToString(),
                        SoilType = row["SoilType"].ToString(),
                        SoilThickness = Convert.ToDouble(row["SoilThickness"]),
                        SoilDensity = Convert.ToDouble(row["SoilDensity"]),
                        Soil_C = Convert.ToDouble(row["Soil_C"]),
                        Soil_fai = Convert.ToDouble(row["Soil_fai"])
                    };
                    soilLayers.Add(layer);
                }

                // 存储到缓存
                lock (soilLayerCache)
                {
                    // The indexer is used instead of Add, so a second store for the same key
                    // overwrites the first instead of throwing.
                    soilLayerCache[profileId] = soilLayers;
                }
                return soilLayers;
            }
            catch (Exception ex)
            {
                throw new Exception("获取土层信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 清除土层缓存（窗口关闭时需要调用）
        /// </summary>
        private void ClearSoilLayerCache()
        {
            // Locks the same object as the reads and writes in GetSoilLayersWithCache.
            lock (soilLayerCache)
            {
                soilLayerCache.Clear();
            }
        }

        /// <summary>
        /// 绘制按钮点击事件
        /// </summary>
        private void DrawPlaneRennetixButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Drawing needs both a selected profile and a non-empty layer list, and each
                // missing condition gets its own message.
                ProfileInfo selectedProfile = ProfileListView.SelectedItem as ProfileInfo;
                if (selectedProfile != null)
                {
                    // 如果块名未填写，默认使用剖面名称
                    if (string.IsNullOrEmpty(BlockName))
                    {
                        // Brings back the default name when the user has emptied the text box.
                        BlockName = "SI" + selectedProfile.ProfileName;
                    }

                    // 获取土层信息
                    System.Collections.Generic.List<SoilLayer> soilLayers = SoilInf.ItemsSource as System.Collections.Generic.List<SoilLayer>;
                    
                    // The layers are read from SoilInf, not from the cache, so the caller gets
                    // exactly the list on screen. The cast gives null when ItemsSource is null.
                    if (soilLayers != null && soilLayers.Count > 0)
                    {
                        // 保存数据到属性中
                        SelectedSoilLayers = soilLayers;
                        
                        // 清除缓存
                        ClearSoilLayerCache();
                        
                        // 设置对话框结果
                        DialogResult = true;
                        // After the dialog returns true, the caller reads SelectedSoilLayers, and
                        // BlockName holds the chosen name.
                        this.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("该剖面暂无土层信息", "提示", 
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("请先选择一个剖面", "提示", 
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("绘制失败: " + ex.Message, "错误", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Empties the cache and returns false, so SelectedSoilLayers stays unset for the
            // caller.
            try
            {
                // 清除缓存
                ClearSoilLayerCache();
                
                // 设置对话框结果为false并关闭窗口
                DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("关闭窗口失败: " + ex.Message, "错误", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the window handle exists, before Loaded. The load is started on the thread
            // pool without being awaited, and the Loaded handler starts LoadDataAsync as well.
            base.OnSourceInitialized(e);
            // 确保窗口已经完全加载后再加载数据
            System.Threading.Tasks.Task.Run(async () => await LoadDataAsync());
        }
    }
}
