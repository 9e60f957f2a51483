/*
 * Acts as the panel that ties an SQLite project file, two bound list views and a license button to
 * AutoCAD drawing commands. New and Open dispose any previous SQLiteDatabaseManager before
 * creating one for the chosen file. They then set currentProjectId, which stays -1 while no
 * project is open; the add and delete handlers test it together with databaseManager before
 * touching data. Each drawing or summary handler focuses the AutoCAD window through SetFocus and
 * locks the active document. It then validates the dialog values, picks an insertion point where
 * needed and calls a CadUnits helper, releasing the lock on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Management;
using System.IO;
using System.Data;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using MyTool.sub_DrawGzzInfo;
using System.Runtime.InteropServices;
using MyTool.CADMainView;
using static MyTool.CADMainView.CadUnits;
namespace MyTool
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : UserControl
    {
		/// <summary>
		/// Bound as ProfileListView.ItemsSource in the constructor, so adding, removing or clearing
		/// items updates the view directly. LoadProfilesFromDatabase rebuilds it from the database.
		/// </summary>
		private ObservableCollection<ProfileInfo> profileList;
		/// <summary>
		/// Bound to MileVelListView the same way and rebuilt by LoadMilevelComponentsFromDatabase.
		/// </summary>
		private ObservableCollection<MilevelComponentInfo> milevelComponentList;
		/// <summary>
		/// Set from the chosen file name without its extension. It is null while no project is
		/// open, and UpdateCurrentProjectDisplay then shows the "not opened" text.
		/// </summary>
		private string currentProjectName;
		/// <summary>
		/// Full path of the project's .db file; reset to null together with the name when creating
		/// or opening fails.
		/// </summary>
		private string currentProjectPath;
		/// <summary>
		/// Owned by this control: disposed and nulled before a new one replaces it and again on
		/// Unloaded. Handlers treat null as "no project".
		/// </summary>
		private SQLiteDatabaseManager databaseManager;
		/// <summary>
		/// -1 is the "no project" sentinel. It is reset to -1 when creating or opening a project
		/// fails.
		/// </summary>
		private int currentProjectId = -1;

		/// <summary>
		/// user32 SetFocus moves keyboard focus to a native window. The drawing handlers pass it
		/// the active AutoCAD document window handle before they prompt in the editor.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetFocus")]
		public static extern int SetFocus(IntPtr hWnd);

		/// <summary>
		/// Both collections are bound before any project exists, so the lists start empty. The
		/// project label starts in its "not opened" state because name, path and manager are still
		/// null.
		/// </summary>
		public UserControl1()
		{
			// Must run first: ProfileListView, MileVelListView, CurrentProjectLabel and
			// LicenseButton are created by it and would be null otherwise.
			InitializeComponent();

			// 初始化数据集合
			profileList = new ObservableCollection<ProfileInfo>();
			ProfileListView.ItemsSource = profileList;

			// 初始化理正组件数据集合
			milevelComponentList = new ObservableCollection<MilevelComponentInfo>();
			MileVelListView.ItemsSource = milevelComponentList;

			// 初始化当前工程显示
			UpdateCurrentProjectDisplay();

			// 更新授权按钮状态
			UpdateLicenseButton();

		}

		/// <summary>
		/// 更新授权按钮显示状态
		/// </summary>
		private void UpdateLicenseButton()
		{
			// Maps the license status to the button text. Any exception from the license check
			// leaves a neutral label instead of failing the constructor. The out errorMessage is
			// not read here.
			try
			{
				string errorMessage;
				var status = LicenseManager.CheckLicense(out errorMessage);
				
				if (status == LicenseManager.LicenseStatus.Valid)
				{
					// 授权有效
					LicenseButton.Content = "已授权";
				}
				else if (status == LicenseManager.LicenseStatus.Trial)
				{
					// 试用期
					int remainingDays = LicenseManager.GetTrialRemainingDays();
					// For example, 12 remaining days gives "试用中 · 剩余 12 天".
					LicenseButton.Content = "试用中 · 剩余 " + remainingDays + " 天";
				}
				else
				{
					// 未授权或授权失效
					LicenseButton.Content = "未授权";
				}
			}
			catch
			{
				// 如果检查失败，显示默认状态
				LicenseButton.Content = "授权状态";
			}
		}



        /// <summary>
        /// Does not insert anything itself. The dialog writes through the shared databaseManager,
        /// and this handler reloads the whole list from the database instead of appending an item.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (databaseManager == null || currentProjectId == -1)
            {
                MessageBox.Show("请先创建或打开一个工程！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

			// The dialog receives the same manager instance, so it must not dispose it; this
			// control keeps ownership.
			AddProfileInformation addProfileInformation = new AddProfileInformation(currentProjectName, currentProjectPath, databaseManager, currentProjectId);
			addProfileInformation.ShowDialog();

			// 如果保存了数据，即使 DialogResult 不是 true，也刷新列表
			// 这样可以确保已保存的数据被加载，用户可以继续编辑
			try
			{
				// Tested after the dialog closes whatever its DialogResult, so profiles saved
				// before the user cancelled still appear.
				if (addProfileInformation.IsProfileSaved)
				{
					LoadProfilesFromDatabase();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show($"刷新剖面信息失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
        }

        /// <summary>
        /// After confirmation the steps run in this order: delete rows in the database, remove the
        /// items from the bound list, renumber, write the new indices back, then touch the
        /// project's modified time.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (databaseManager == null || currentProjectId == -1)
            {
                MessageBox.Show("请先创建或打开一个工程！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 获取选中的项
            var selectedProfiles = ProfileListView.SelectedItems.Cast<ProfileInfo>().ToList();

            if (selectedProfiles.Count == 0)
            {
                MessageBox.Show("请先选择要删除的项！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // 确认删除
            var result = MessageBox.Show(
                $"确定要删除选中的 {selectedProfiles.Count} 个剖面吗？\n\n此操作将同时删除相关的土层、挡墙、支撑和放坡信息，且无法恢复。",
                "确认删除",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Any answer other than Yes leaves both the database and the list untouched.
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // 获取要删除的剖面ID列表
                    var profileIdsToDelete = selectedProfiles.Select(p => p.ProfileId).ToList();

                    // 批量删除数据库中的剖面及其相关数据
                    databaseManager.DeleteProfiles(profileIdsToDelete);

                    // 从列表中移除
                    foreach (var profile in selectedProfiles)
                    {
                        // Removal by reference works because the selected objects are the same
                        // ProfileInfo instances held in profileList.
                        profileList.Remove(profile);
                    }

                    // 重新编号剩余的剖面
                    ReindexProfiles();

                    // 更新数据库中剩余剖面的索引
                    var remainingProfileIds = profileList.Select(p => p.ProfileId).ToList();
                    // Passes the remaining IDs in their current display order.
                    databaseManager.UpdateProfileIndices(currentProjectId, remainingProfileIds);

                    // 更新工程修改时间
                    databaseManager.UpdateProjectModifiedTime(currentProjectId);

                    MessageBox.Show($"成功删除 {selectedProfiles.Count} 个剖面！", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"删除剖面失败：\n{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        // 重新编号剖面方法
        private void ReindexProfiles()
        {
            // 重新按顺序编号剖面
            for (int i = 0; i < profileList.Count; i++)
            {
                // Indices are 1-based and contiguous by list position, whatever values were loaded
                // from the database.
                profileList[i].ProfileIndex = i + 1;
            }
        }

        // 重新编号理正组件方法
        private void ReindexMilevelComponents()
        {
            // 重新按顺序编号理正组件
            for (int i = 0; i < milevelComponentList.Count; i++)
            {
                // Same 1-based renumbering by position, applied to the component list.
                milevelComponentList[i].ComponentIndex = i + 1;
            }
        }

        /// <summary>
        /// 从数据库加载理正组件
        /// </summary>
        private void LoadMilevelComponentsFromDatabase()
        {
            // No null check on databaseManager here, unlike LoadProfilesFromDatabase. The shown
            // caller invokes it only after opening the file and setting currentProjectId.
            try
            {
                // Cleared before the query runs, so if the query throws the list is left empty.
                milevelComponentList.Clear();
                DataTable componentsData = databaseManager.GetMilevelComponents(currentProjectId);

                foreach (DataRow row in componentsData.Rows)
                {
                    // Convert.ToInt32 throws on a DBNull value in the ID or index columns; the
                    // exception reaches the outer catch and is rethrown to the caller.
                    var component = new MilevelComponentInfo
                    {
                        ComponentId = Convert.ToInt32(row["ComponentId"]),
                        ProjectId = Convert.ToInt32(row["ProjectId"]),
                        ComponentName = row["ComponentName"].ToString(),
                        ComponentType = row["ComponentType"].ToString(),
                        ComponentIndex = Convert.ToInt32(row["ComponentIndex"]),
                        CreatedTime = row["CreatedTime"].ToString()
                    };

                    milevelComponentList.Add(component);
                }

                // 清理孤立参数（组件已删除但参数残留）- 静默清理
                try
                {
                    // Runs only after the list has been filled, and its own catch keeps a cleanup
                    // failure from affecting the loaded components or the caller.
                    databaseManager.CleanupOrphanedMilevelComponentParams();
                }
                catch (Exception)
                {
                    // 静默忽略清理错误
                }
            }
            catch (Exception)
            {
                // Rethrown unchanged; in OpenProjectButton_Click this reaches the catch that shows
                // the error and resets the project fields.
                throw;
            }
        }

        /// <summary>
        /// 授权按钮点击事件 - 更新授权状态并打开激活窗口
        /// </summary>
        private void LicenseButton_Click(object sender, RoutedEventArgs e)
        {
            // Updates the label, opens the activation window, then checks the license again. Any
            // activation done in the window is then reflected once the window closes.
            try
            {
                string errorMessage;
                var status = LicenseManager.CheckLicense(out errorMessage);
                
                if (status == LicenseManager.LicenseStatus.Valid)
                {
                    // 授权有效
                    LicenseButton.Content = "已授权";
                }
                else if (status == LicenseManager.LicenseStatus.Trial)
                {
                    // 试用期
                    int remainingDays = LicenseManager.GetTrialRemainingDays();
                    LicenseButton.Content = "试用中 · 剩余 " + remainingDays + " 天";
                }
                else
                {
                    // 未授权或授权失效
                    LicenseButton.Content = "未授权";
                }

				// 打开激活窗口（无论是否已授权）
				ActivationWindow activationWindow = new ActivationWindow();
				// ShowDialog blocks until the window closes, so the second CheckLicense call sees
				// the state left by it.
				activationWindow.ShowDialog();

				// 重新检查授权并更新按钮
				status = LicenseManager.CheckLicense(out errorMessage);
				if (status == LicenseManager.LicenseStatus.Valid)
				{
					LicenseButton.Content = "已授权";
				}
				else if (status == LicenseManager.LicenseStatus.Trial)
				{
					int remainingDays = LicenseManager.GetTrialRemainingDays();
					LicenseButton.Content = $"试用中 · 剩余 {remainingDays} 天";
				}
				else
				{
					// After the dialog the non-valid, non-trial case shows "授权状态", not the "未授权"
					// text used before the dialog.
					LicenseButton.Content = "授权状态";
				}
            }
            catch (Exception ex)
            {
                MessageBox.Show($"查看授权信息失败：\n{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates a project: picks a .db path, opens a new manager on it, inserts one project
        /// record and clears both lists.
        /// </summary>
        private void NewProjectButton_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "新建工程",
                Filter = "SQLite数据库文件 (*.db)|*.db|所有文件 (*.*)|*.*",
                DefaultExt = "db",
                FileName = "新建工程.db"
            };

			// ShowDialog returns bool?, so comparing with true treats both cancel (false) and null
			// as "do nothing".
			if (saveFileDialog.ShowDialog() == true)
			{
				try
				{
					// 释放旧的数据库管理器
					if (databaseManager != null)
					{
						// Disposed before the new manager is created so the previous file is not
						// held open alongside the new one.
						databaseManager.Dispose();
						databaseManager = null;
					}

					// For a file ending in "Site.db" the project name becomes "Site".
					currentProjectName = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
					currentProjectPath = saveFileDialog.FileName;

					// 创建SQLite数据库管理器
					databaseManager = new SQLiteDatabaseManager(saveFileDialog.FileName);

					// 在数据库中插入工程记录
					currentProjectId = databaseManager.InsertProject(
						currentProjectName,
						currentProjectPath,
						$"创建时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}"
					);

					// 清空列表
					profileList.Clear();
					milevelComponentList.Clear();

					// 更新当前工程显示
					UpdateCurrentProjectDisplay();

					MessageBox.Show("新建SQLite工程创建成功！\n数据库文件已创建并初始化。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				catch (Exception ex)
				{
					MessageBox.Show($"创建SQLite工程失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);

					// The project label is keyed on the name, so nulling it shows "not opened"
					// even if a manager was already created before the failure.
					currentProjectName = null;
					currentProjectPath = null;
					currentProjectId = -1;
					UpdateCurrentProjectDisplay();
				}
			}
        }

        /// <summary>
        /// Opens an existing file. It uses the first row returned by GetAllProjects as the current
        /// project, or inserts a project record when the file has none.
        /// </summary>
        private void OpenProjectButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "打开工程",
                Filter = "SQLite数据库文件 (*.db)|*.db|所有文件 (*.*)|*.*",
                DefaultExt = "db"
            };

			// Cancelling the dialog leaves the current project and its manager unchanged.
			if (openFileDialog.ShowDialog() == true)
			{
				try
				{
					// 释放旧的数据库管理器
					if (databaseManager != null)
					{
						databaseManager.Dispose();
						databaseManager = null;
					}

					currentProjectName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);
					currentProjectPath = openFileDialog.FileName;

					// 加载SQLite数据库
					databaseManager = new SQLiteDatabaseManager(openFileDialog.FileName);

					// 获取或创建工程记录
					DataTable projects = databaseManager.GetAllProjects();
					if (projects.Rows.Count > 0)
					{
						// 使用第一个工程
						DataRow firstProject = projects.Rows[0];
						// Only the first project row is used; any further project rows in the file
						// are ignored.
						currentProjectId = Convert.ToInt32(firstProject["ProjectId"]);

						// 加载剖面信息
						LoadProfilesFromDatabase();
						
						// 加载理正组件信息
						LoadMilevelComponentsFromDatabase();
					}
					else
					{
						// With no project row there is nothing to load, so the lists are cleared
						// by hand and a new project record is created for this file.
						profileList.Clear();
						milevelComponentList.Clear();

						// 创建新的工程记录
						currentProjectId = databaseManager.InsertProject(
							currentProjectName,
							currentProjectPath,
							$"打开时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}"
						);
					}

					// 更新当前工程显示
					UpdateCurrentProjectDisplay();

					MessageBox.Show("SQLite工程打开成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				catch (Exception ex)
				{
					MessageBox.Show($"打开SQLite工程失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);

					currentProjectName = null;
					currentProjectPath = null;
					currentProjectId = -1;
					UpdateCurrentProjectDisplay();
				}
			}
        }

        /// <summary>
        /// Does nothing when no project is open. Only name, wall type and index are passed; depth
        /// and elevation are not stored by this call.
        /// </summary>
        private void SaveProfileToDatabase(ProfileInfo profile)
        {
            if (databaseManager != null && currentProjectId != -1)
            {
				databaseManager.InsertProfile(
					currentProjectId,
					profile.ProfileName,
					profile.WallType,
					profile.ProfileIndex
				);
			}
        }

        private void LoadProfilesFromDatabase()
        {
            // Without a manager or project the method returns quietly and the list keeps its
            // current contents.
            if (databaseManager != null && currentProjectId != -1)
            {
                try
                {
					// Queried before Clear, so a failing query leaves the existing list unchanged.
					DataTable profilesData = databaseManager.GetProfilesByProject(currentProjectId);

					profileList.Clear();
					foreach (DataRow row in profilesData.Rows)
					{
						// FoundationDepth and GroundElevation may be NULL in the table; such
						// values load as 0 instead of throwing.
						var profile = new ProfileInfo
						{
							ProfileId = Convert.ToInt32(row["ProfileId"]),
							ProfileIndex = Convert.ToInt32(row["ProfileIndex"]),
							ProfileName = row["ProfileName"].ToString(),
							WallType = row["WallType"].ToString(),
							FoundationDepth = row["FoundationDepth"] != DBNull.Value ? Convert.ToDouble(row["FoundationDepth"]) : 0,
							GroundElevation = row["GroundElevation"] != DBNull.Value ? Convert.ToDouble(row["GroundElevation"]) : 0
						};
						profileList.Add(profile);
					}
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private void UpdateCurrentProjectDisplay()
        {
            // All three values must be set. Inside this branch databaseManager is non-null, so the
            // status text is always the connected one.
            if (currentProjectName != null && currentProjectPath != null && databaseManager != null)
            {
                string dbStatus = databaseManager != null ? "SQLite已连接" : "SQLite未连接";
                CurrentProjectLabel.Text = $"当前工程：{currentProjectName}\r\n文件路径：{currentProjectPath}\r\n状态：{dbStatus}";
                CurrentProjectLabel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            else
            {
                CurrentProjectLabel.Text = "当前工程：未打开工程";
                // The fallback foreground colour is parsed from the hex string through
                // ColorConverter.
                CurrentProjectLabel.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#6C757D"));
            }
        }

        /// <summary>
        /// Releases the database when the control leaves the visual tree. Nulling the field makes
        /// later add or delete calls stop at their guard.
        /// </summary>
        private void UserControl1_Unloaded(object sender, RoutedEventArgs e)
        {
            // 释放数据库管理器资源
            if (databaseManager != null)
            {
                databaseManager.Dispose();
                databaseManager = null;
            }
        }

		/// <summary>
		/// The dialog uses the "GzzP" block-name prefix. The checks before the try each dispose the
		/// lock themselves before returning, because only the final step is inside the try/finally.
		/// </summary>
		private void GzzPlaneDrawButton_Click(object sender, RoutedEventArgs e)
		{
            // Created even when no project is open; the dialog receives the manager (possibly
            // null) and -1 in that case.
            var inputDialog = new DrawGzzInfo(databaseManager, currentProjectId); 
            inputDialog.SetBlockNamePrefix("GzzP");
            inputDialog.SetDefaultBlockName();
            if (inputDialog.ShowDialog() == true)
            {
				// CurDB returns the drawing database, despite the variable name.
				var doc = CadUnits.CurDB();//获取当前数据库
				var ed = CadUnits.CurEditor();
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // Moves keyboard focus from the WPF panel to the AutoCAD document window before
                // the editor prompts for a point.
                SetFocus(acDoc.Window.Handle);
                //获取块名称重复性
                var documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                string blockName = inputDialog.BlockName;
                // 检查块名称是否已存在
                if (IsBlockNameExists(ed, doc, blockName))
                {
                    ed.WriteMessage("块名称重复，请修改块名！ "+ blockName);
                    documentLock.Dispose();
                    return;
                }

                double pileDiameter = inputDialog.PileDiameter;
                if (pileDiameter <= 0)
                {
                    ed.WriteMessage("桩径值无效，请检查输入！ ");
                    documentLock.Dispose();
                    return;
                }

                double pileTopElevation = inputDialog.PileTopElevation;
                double pileLength = inputDialog.PileLengthValue;
                if (pileLength <= 0)
                {
                    ed.WriteMessage("桩长值无效，请检查输入！ ");
                    documentLock.Dispose();
                    return;
                }
                // Pile length arrives in millimetres and is passed on in metres here, for example
                // 12000 becomes 12.0. The section handler passes it unconverted.
                pileLength = pileLength / 1000.0;

                string blockCenterText = inputDialog.BlockCenterText;
                double pileSpacing = 0;
                // The spacing arrives as text and is parsed with the current culture. "abc" fails
                // this check, while "0" parses and is rejected by the next one.
                bool spacingValid = double.TryParse(inputDialog.PileSpacing, out pileSpacing);
                if (!spacingValid)
                {
                    ed.WriteMessage("桩间距值无效，请检查输入！ ");
                    documentLock.Dispose();
                    return;
                }
                if (pileSpacing <= 0)
                {
                    ed.WriteMessage("桩间距值必须大于0，请检查输入！ ");
                    documentLock.Dispose();
                    return;
                }
                // 获取插入点
                try
                {
                    // Point picking runs inside the try so that the lock is released even if
                    // picking or block creation throws.
                    Autodesk.AutoCAD.Geometry.Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");
                    CadUnits.CreateZKZPileBlock(acDoc, doc, ed, insertPoint, blockName, pileDiameter, blockCenterText, pileTopElevation, pileLength, pileSpacing);
                }
                finally
                {
                    documentLock.Dispose();
                }
            }
        }

		private void GzzSummaryDrawButton_Click(object sender, RoutedEventArgs e)
		{
			// Same pattern as the other summary handlers: no dialog and no project needed, only
			// the active drawing. The work is delegated to a CadUnits summary routine.
			var doc = CadUnits.CurDB();
			var ed = CadUnits.CurEditor();
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			SetFocus(acDoc.Window.Handle);

			DocumentLock documentLock = null;
			try
			{
				// Acquired inside the try so a failure to lock is reported by the same message
				// box. The finally disposes the lock only if it was obtained.
				documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
				
				// 调用汇总函数
				CadUnits.SummarizeBoredPileBlocks(acDoc, doc, ed);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show($"汇总灌注桩块失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				if (documentLock != null)
				{
					documentLock.Dispose();
				}
			}
		}

		/// <summary>
		/// 搅拌桩汇总按钮点击事件
		/// </summary>

		private void JbzSummaryDrawButton_Click(object sender, RoutedEventArgs e)
		{
			// Same lock-and-summarize pattern as GzzSummaryDrawButton_Click, calling
			// SummarizeMixingPileBlocks.
			var doc = CadUnits.CurDB();
			var ed = CadUnits.CurEditor();
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			SetFocus(acDoc.Window.Handle);

			DocumentLock documentLock = null;
			try
			{
				documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
				
				// 调用汇总函数
				CadUnits.SummarizeMixingPileBlocks(acDoc, doc, ed);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show($"汇总搅拌桩块失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				if (documentLock != null)
				{
					documentLock.Dispose();
				}
			}
		}

		/// <summary>
		/// 型钢汇总按钮点击事件
		/// </summary>
		private void HxgSummaryDrawButton_Click(object sender, RoutedEventArgs e)
		{
			// Same lock-and-summarize pattern, calling SummarizeSteelProfileBlocks.
			var doc = CadUnits.CurDB();
			var ed = CadUnits.CurEditor();
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			SetFocus(acDoc.Window.Handle);

			DocumentLock documentLock = null;
			try
			{
				documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
				
				// 调用汇总函数
				CadUnits.SummarizeSteelProfileBlocks(acDoc, doc, ed);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show($"汇总型钢块失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				if (documentLock != null)
				{
					documentLock.Dispose();
				}
			}
		}

		/// <summary>
		/// 拉森汇总按钮点击事件
		/// </summary>
		private void LsSummaryDrawButton_Click(object sender, RoutedEventArgs e)
		{
			// Same lock-and-summarize pattern, calling SummarizeLsPileBlocks.
			var doc = CadUnits.CurDB();
			var ed = CadUnits.CurEditor();
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			SetFocus(acDoc.Window.Handle);

			DocumentLock documentLock = null;
			try
			{
				documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

				// 调用汇总函数
				CadUnits.SummarizeLsPileBlocks(acDoc, doc, ed);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show($"汇总拉森钢板桩块失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				if (documentLock != null)
				{
					documentLock.Dispose();
				}
			}
		}

		/// <summary>
		/// PC工法桩汇总按钮点击事件
		/// </summary>
		private void PCSummaryDrawButton_Click(object sender, RoutedEventArgs e)
		{
			// Same lock-and-summarize pattern, calling SummarizePCPileBlocks.
			var doc = CadUnits.CurDB();
			var ed = CadUnits.CurEditor();
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			SetFocus(acDoc.Window.Handle);
			DocumentLock documentLock = null;
			try
			{
				documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
				// 调用汇总函数
				CadUnits.SummarizePCPileBlocks(acDoc, doc, ed);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show($"汇总PC工法桩块失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				if (documentLock != null)
				{
					documentLock.Dispose();
				}
			}
		}

		/// <summary>
		/// HUW桩汇总按钮点击事件
		/// </summary>

		private void RENNETIXSummaryDrawButton_Click(object sender, RoutedEventArgs e)
		{
			// Same lock-and-summarize pattern, calling SummarizeRENNETIXBlocks.
			var doc = CadUnits.CurDB();
			var ed = CadUnits.CurEditor();
			Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			SetFocus(acDoc.Window.Handle);
			DocumentLock documentLock = null;
			try
			{
				documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
				// 调用汇总函数
				CadUnits.SummarizeRENNETIXBlocks(acDoc, doc, ed);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show($"汇总HUW桩块失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				if (documentLock != null)
				{
					documentLock.Dispose();
				}
			}
		}

		/// <summary>
		/// Section counterpart of GzzPlaneDrawButton_Click with the "GzzS" prefix. All work sits in
		/// one try/finally, so each early return still releases the lock.
		/// </summary>
		private void GzzSectionDrawButton_Click(object sender, RoutedEventArgs e)
		{
			var inputDialog = new DrawGzzInfo(databaseManager, currentProjectId); //绘制
			inputDialog.SetBlockNamePrefix("GzzS");
			inputDialog.SetDefaultBlockName();
			if (inputDialog.ShowDialog() == true)
			{
				var doc = CadUnits.CurDB();
				var ed = CadUnits.CurEditor();
				Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				SetFocus(acDoc.Window.Handle);
				DocumentLock documentLock = null;
				try
				{
					documentLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

					string blockName = inputDialog.BlockName;
					if (IsBlockNameExists(ed, doc, blockName))
					{
						ed.WriteMessage("块名称重复，请修改块名！ " + blockName);
						return;
					}

					double pileDiameter = inputDialog.PileDiameter;
					if (pileDiameter <= 0)
					{
						ed.WriteMessage("桩径值无效，请检查输入！ ");
						return;
					}

					double pileTopElevation = inputDialog.PileTopElevation;
					double pileLength = inputDialog.PileLengthValue;
					double groundElevation;
					// Ground elevation comes from the dialog as text and must parse as a number.
					// Foundation depth below must not be negative, and 0 is allowed.
					if (!double.TryParse(inputDialog.GroundElevation, out groundElevation))
					{
						ed.WriteMessage("地面标高值无效，请检查输入！");
						return;
					}

					double foundationDepth = inputDialog.FoundationDepth;
					if (foundationDepth < 0)
					{
						ed.WriteMessage("基坑深度值不能为负数，请检查输入！");
						return;
					}

					// 检查地面标高和桩顶标高是否相同
					if (Math.Abs(groundElevation - pileTopElevation) < 0.0001)
					{
						ed.WriteMessage($"警告：地面标高({groundElevation}m)与桩顶标高({pileTopElevation}m)相同，直线将绘制在桩顶标高位置！");
						// 只是警告，继续执行
					}

					// Pile length is checked only after the elevation checks, so an invalid length
					// is reported last.
					if (pileLength <= 0)
					{
						ed.WriteMessage("桩长值无效，请检查输入！");
						return;
					}

					string blockCenterText = inputDialog.BlockCenterText;
					// The pile block is created first, and the elevation lines, supports and slope
					// all use this same insertion point.
					Autodesk.AutoCAD.Geometry.Point3d insertPoint = GetInsertPoint(ed, "请点击要插入块的位置");

					// 创建灌注桩剖面块
					CadUnits.CreateZKZSecPileBlock(ed, doc, blockName, insertPoint, blockCenterText, 
						pileTopElevation, pileLength, pileDiameter);

					// 绘制地面和基坑底标高直线及符号
					bool success = CadUnits.DrawElevationLinesAndSymbols(
						doc,                    // 数据库
						insertPoint,           // 插入点
						pileTopElevation,      // 支护桩顶标高
						groundElevation,       // 地面标高
						foundationDepth,       // 基坑深度
						pileDiameter,          // 支护桩宽度
						pileLength,            // 桩长
						5000.0,
						"GroundSymbol_"+ blockName,     // 地面符号图层名
						"PitBottomSymbol_"+ blockName,  // 基坑底符号图层名
						"0",                   // 块图层名（默认0）
						true,
						true,
						foundationDepth > 0,
						foundationDepth > 0,
						true,
						foundationDepth > 0,
						false,
						true,
						true,
						true);
					// A failed elevation drawing is only reported; supports and slope are still
					// drawn.
					if (!success)
					{
						ed.WriteMessage("绘制标高直线和符号失败！");
					}

					// 绘制支撑
					try
					{
						// 获取选中的剖面ID
						int selectedProfileId = inputDialog.SelectedProfileId;
						
						// -1 means no profile was chosen in the dialog; supports are then skipped
						// with a message.
						if (selectedProfileId == -1)
						{
							ed.WriteMessage($"\n错误: 未选择剖面！");
						}
						else
						{
							// 调用CreateSupportBeam方法绘制支撑
							CadUnits.CreateSupportBeam(acDoc, doc, ed, insertPoint, selectedProfileId, 
								groundElevation, pileTopElevation, databaseManager);
						}
					}
					catch (Exception ex)
					{
						ed.WriteMessage($"绘制支撑时发生错误: {ex.Message}");
					}

					// 绘制放坡
					try
					{
						// 获取放坡信息
						var slopeInfoList = inputDialog.SlopeInfoList;
						
						if (slopeInfoList != null && slopeInfoList.Count > 0)
						{
							// 计算放坡起始点位置
							// 放坡起始点X坐标：插入点X坐标 - 桩径/2
							double slopeStartX = insertPoint.X - pileDiameter / 2;
							
							// 计算放坡起始点Y坐标：插入点Y坐标 + (地面标高 - 支护桩顶标高) * 1000
							double groundOffset = groundElevation - pileTopElevation;
							// Elevation differences are in metres and scaled by 1000, while the
							// pile diameter is used in drawing units as it stands.
							double slopeStartY = insertPoint.Y + groundOffset * 1000;
							
							Autodesk.AutoCAD.Geometry.Point3d slopeStartPoint = new Autodesk.AutoCAD.Geometry.Point3d(
								slopeStartX, slopeStartY, 0);

							// 转换放坡信息格式（从米转换为mm）
							var slopeDataList = new System.Collections.Generic.List<CadUnits.SlopeData>();
							foreach (var slopeInfo in slopeInfoList)
							{
								// The slope heights and widths from the dialog are in metres and
								// are scaled to millimetres, for example 1.5 becomes 1500.
								slopeDataList.Add(new CadUnits.SlopeData
								{
									SlopeHeight = slopeInfo.SlopeHeight * 1000,  // 米转换为mm
									SlopeWidth = slopeInfo.SlopeWidth * 1000,    // 米转换为mm
									PlatformWidth = slopeInfo.PlatformWidth * 1000 // 米转换为mm
								});
							}

							// 调用DrawSlope方法绘制放坡
							// 参数说明：
							// database: 数据库对象
							// slopeInfoList: 放坡信息列表
							// startPoint: 放坡起始点位置
							// slopeRight: 放坡向右
							// slopeLineLength: 800
							// slopeLineLayer: 3
							// maxWidthLimit: 放坡终止点X坐标 = 插入点X坐标 + 桩径/2
							CadUnits.DrawSlope(
								doc, 
								slopeDataList, 
								slopeStartPoint, 
								true, 
								800, 
								3, 
								insertPoint.X + pileDiameter / 2);

							// Reached only when the list has at least one entry; an empty or null
							// list draws nothing and writes nothing.
							ed.WriteMessage($"\n放坡绘制完成，共{slopeDataList.Count}级放坡");
						}
					}
					catch (Exception ex)
					{
						ed.WriteMessage($"绘制放坡时发生错误: {ex.Message}");
					}
				}
				catch (System.Exception ex)
				{
					// Catches errors from validation, point picking or block and elevation
					// drawing; the message goes to the AutoCAD editor, not a message box.
					ed.WriteMessage($"绘制过程中发生错误: {ex.Message}");
				}
				finally
				{
					// The null-conditional call covers a failure inside LockDocument, where no
					// lock was obtained.
					documentLock?.Dispose();
				}
			}
		}
    }
}
