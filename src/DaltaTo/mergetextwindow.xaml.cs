/*
 * Lets a user build an ordered list of Word files, give each one a unique profile name and merge
 * them into one document through WordMergeService. _allFiles holds every item in the order used
 * for numbering and merging, and _filteredFiles is the bound copy the list shows after
 * ApplyFilterAndSort filters it by the search text and orders it by the sort box. Items come from
 * the file dialog, where FileImportService identifies their type, or from the project's profile
 * and component tables when the database constructor is used. Edits to _allFiles are followed by
 * reindexing where needed, a refilter and a status refresh. The preview and validate buttons run
 * the import service on the selected file and report into a status line for each type.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using MyTool.MergeText.FileProcessing;
using System.Windows.Controls;
using System.Windows.Input;
using MyTool;
using System.Data;

namespace DaltaTo
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Master list in user order. Index numbers, the merge order in btnSave_Click and duplicate
        /// checks all come from this collection, not from what the list shows.
        /// </summary>
        private ObservableCollection<FileItem> _allFiles;
        /// <summary>
        /// Display collection bound to lstFiles. ApplyFilterAndSort rebuilds it, so it holds only
        /// items of _allFiles that match the filter, ordered by the sort box.
        /// </summary>
        private ObservableCollection<FileItem> _filteredFiles;
        private readonly FileImportService _importService;
        private readonly Logger _logger;
        private readonly SQLiteDatabaseManager _databaseManager;
        /// <summary>
        /// Stays 0 when the parameterless constructor runs alone. LoadDataFromDatabase treats -1 as
        /// "no project".
        /// </summary>
        private readonly int _projectId;

        /// <summary>
        /// Also runs first for the database constructor through this(), so both collections and the
        /// list binding exist before any rows are loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            _allFiles = new ObservableCollection<FileItem>();
            _filteredFiles = new ObservableCollection<FileItem>();
            lstFiles.ItemsSource = _filteredFiles;
            // 集合与列表就绪后再选中默认顺序，SelectionChanged 才能排序
            cmbSort.SelectedIndex = 0;
            _importService = new FileImportService();
            _logger = Logger.Instance;
            // Both type status lines start green with the ready text. SetQimingxingStatus and
            // SetMilevelStatus later turn them red only when an error flag is passed.
            InitializeFileTypeStatus();
        }

        /// <summary>
        /// Chaining to this() builds the UI and collections before the project data is read into
        /// them.
        /// </summary>
        public MainWindow(SQLiteDatabaseManager databaseManager, int projectId) : this()
        {
            _databaseManager = databaseManager;
            _projectId = projectId;
            LoadDataFromDatabase();
        }

        private void LoadDataFromDatabase()
        {
            try
            {
                // With no manager or a project id of -1, the window keeps whatever the
                // parameterless constructor set up and loads nothing.
                if (_databaseManager == null || _projectId == -1)
                {
                    return;
                }

                // Both collections are emptied so a reload replaces the list rather than appending
                // to it.
                _allFiles.Clear();
                _filteredFiles.Clear();

                // One counter runs across both tables, so the Milevel components are numbered
                // after the Qimingxing profiles. For example, 3 profiles get 1 to 3 and the first
                // component gets 4.
                int index = 1;

                // 加载启明星剖面
                DataTable qimingxingProfiles = _databaseManager.GetProfilesByProject(_projectId);
                foreach (DataRow row in qimingxingProfiles.Rows)
                {
                    string profileName = row["ProfileName"].ToString();
                    string wallType = row["WallType"].ToString();
                    // 检查是否有FilePath字段
                    string docPath = row.Table.Columns.Contains("FilePath") 
                        ? row["FilePath"].ToString() 
                        : "";

                    // Profiles from the database arrive with ProfileName already filled, so
                    // btnSave_Click's missing-name check passes for them without any manual entry.
                    FileItem item = new FileItem
                    {
                        Index = index++,
                        FileName = profileName + ".docx", // 假设有对应的docx文件
                        FilePath = docPath,
                        ProfileName = profileName,
                        FileType = FileType.Qimingxing
                    };
                    _allFiles.Add(item);
                }

                // 加载理正构件
                DataTable milevelComponents = _databaseManager.GetMilevelComponents(_projectId);
                foreach (DataRow row in milevelComponents.Rows)
                {
                    string componentName = row["ComponentName"].ToString();
                    string componentType = row["ComponentType"].ToString();
                    // 检查是否有FilePath字段
                    string docPath = row.Table.Columns.Contains("FilePath") 
                        ? row["FilePath"].ToString() 
                        : "";

                    // Components are stored with the Milevel type, so UpdateFileTypeButtons
                    // enables the Milevel buttons whenever at least one component row exists.
                    FileItem item = new FileItem
                    {
                        Index = index++,
                        FileName = componentName + ".docx", // 假设有对应的docx文件
                        FilePath = docPath,
                        ProfileName = componentName,
                        FileType = FileType.Milevel
                    };
                    _allFiles.Add(item);
                }

                // The view is refreshed once after both loops rather than after each row.
                ApplyFilterAndSort();
                UpdateStatus();
                UpdateFileTypeButtons();
            }
            catch (Exception ex)
            {
                // Errors from either query or from a missing column such as ProfileName end up
                // here, and the user sees only the message text.
                MessageBox.Show($"从数据库加载数据时发生错误：\n{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void InitializeFileTypeStatus()
        {
            txtQimingxingStatus.Text = "就绪";
            txtQimingxingStatus.Foreground = System.Windows.Media.Brushes.Green;
            txtMilevelStatus.Text = "就绪";
            txtMilevelStatus.Foreground = System.Windows.Media.Brushes.Green;
        }

        private void btnSelectFiles_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets one dialog add several files. Each chosen path is checked on its
            // own below.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Word 文档|*.doc;*.docx",
                Multiselect = true,
                Title = "选择要合并的 Word 文件"
            };

            if (dialog.ShowDialog() == true)
            {
                foreach (string filePath in dialog.FileNames)
                {
                    // A file is skipped when the exact same path string is already in _allFiles,
                    // so picking the same file twice does not duplicate it.
                    if (!_allFiles.Any(f => f.FilePath == filePath))
                    {
                        FileType fileType = _importService.IdentifyFileType(filePath);
                        
                        // Count + 1 gives consecutive numbers because removals call ReindexFiles.
                        // For example, with 3 files, removing one renumbers them to 1 and 2, and
                        // the next added file gets 3.
                        FileItem item = new FileItem
                        {
                            Index = _allFiles.Count + 1,
                            FileName = System.IO.Path.GetFileName(filePath),
                            FilePath = filePath,
                            ProfileName = "",
                            FileType = fileType
                        };
                        _allFiles.Add(item);
                        _logger.Info($"添加文件: {item.FileName}, 类型: {fileType}");
                    }
                }
                ApplyFilterAndSort();
                UpdateStatus();
                UpdateFileTypeButtons();
                // Focus moves to the name box so the user can type a name and press Enter, which
                // ConfirmProfileName uses to step through the list.
                txtProfileName.Focus();
            }
        }

        private void btnRemoveSelected_Click(object sender, RoutedEventArgs e)
        {
            if (lstFiles.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选择要移除的文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The selection is copied to a list first, so the loop works on a fixed set of items
            // while _allFiles changes.
            List<FileItem> selectedItems = lstFiles.SelectedItems.Cast<FileItem>().ToList();
            foreach (var item in selectedItems)
            {
                _allFiles.Remove(item);
            }
            // Renumbering closes the gaps left by removed items before the view is rebuilt.
            ReindexFiles();
            ApplyFilterAndSort();
            UpdateStatus();
            UpdateMoveButtonsState();
        }

        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            if (_allFiles.Count == 0) return;

            _allFiles.Clear();
            _filteredFiles.Clear();
            // Setting ItemsSource to null and back makes the list rebind to the now empty
            // _filteredFiles.
            lstFiles.ItemsSource = null;
            lstFiles.ItemsSource = _filteredFiles;
            UpdateStatus();
            UpdateMoveButtonsState();
        }

        private void btnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            if (lstFiles.SelectedItem == null)
            {
                MessageBox.Show("请先选择要移动的文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            FileItem selectedItem = lstFiles.SelectedItem as FileItem;
            if (selectedItem == null) return;

            // The top check uses the position in the displayed list, so an item that is first in
            // the view cannot be moved up.
            int currentIndex = _filteredFiles.IndexOf(selectedItem);
            if (currentIndex <= 0)
            {
                MessageBox.Show("该文件已在列表顶部，无法上移！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The move itself is made in _allFiles, since that order is what gets merged. With a
            // filter active, the item swaps with its neighbour there, and that neighbour may be
            // hidden.
            int indexInAllFiles = _allFiles.IndexOf(selectedItem);
            if (indexInAllFiles > 0)
            {
                _allFiles.Move(indexInAllFiles, indexInAllFiles - 1);
            }
            // Index numbers follow the new _allFiles order. The view is then rebuilt, and it shows
            // that order only when the sort box has no matching sort tag.
            ReindexFiles();
            ApplyFilterAndSort();
            // ApplyFilterAndSort clears and refills _filteredFiles, which drops the selection, so
            // the moved item is selected again.
            lstFiles.SelectedItem = selectedItem;
            UpdateMoveButtonsState();
        }

        private void btnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            if (lstFiles.SelectedItem == null)
            {
                MessageBox.Show("请先选择要移动的文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            FileItem selectedItem = lstFiles.SelectedItem as FileItem;
            if (selectedItem == null) return;

            // Mirrors the move-up check. The last visible item cannot go down, even if hidden
            // items follow it in _allFiles.
            int currentIndex = _filteredFiles.IndexOf(selectedItem);
            if (currentIndex >= _filteredFiles.Count - 1)
            {
                MessageBox.Show("该文件已在列表底部，无法下移！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            int indexInAllFiles = _allFiles.IndexOf(selectedItem);
            if (indexInAllFiles < _allFiles.Count - 1)
            {
                _allFiles.Move(indexInAllFiles, indexInAllFiles + 1);
            }
            ReindexFiles();
            ApplyFilterAndSort();
            lstFiles.SelectedItem = selectedItem;
            UpdateMoveButtonsState();
        }

        /// <summary>
        /// Enables each arrow only when the selected item has a visible neighbour in that
        /// direction. With no selection both arrows are disabled.
        /// </summary>
        private void UpdateMoveButtonsState()
        {
            FileItem selectedItem = lstFiles.SelectedItem as FileItem;
            if (selectedItem == null)
            {
                btnMoveUp.IsEnabled = false;
                btnMoveDown.IsEnabled = false;
                return;
            }

            int currentIndex = _filteredFiles.IndexOf(selectedItem);
            btnMoveUp.IsEnabled = currentIndex > 0;
            btnMoveDown.IsEnabled = currentIndex < _filteredFiles.Count - 1;
        }

        /// <summary>
        /// Filtering runs on every keystroke, so the list narrows as the user types.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e) { ApplyFilterAndSort(); }
        /// <summary>
        /// Only clears a name. A blank or whitespace box empties the selected item's ProfileName at
        /// once, while non-blank text is stored only by ConfirmProfileName.
        /// </summary>
        private void txtProfileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            FileItem selectedItem = lstFiles.SelectedItem as FileItem;
            if (selectedItem != null)
            {
                if (string.IsNullOrEmpty(txtProfileName.Text.Trim()))
                {
                    selectedItem.ProfileName = "";
                }
            }
        }
        /// <summary>
        /// Enter confirms the name, and marking the key handled keeps the box from processing it
        /// further.
        /// </summary>
        private void txtProfileName_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) { ConfirmProfileName(); e.Handled = true; } }
        private void btnConfirmProfile_Click(object sender, RoutedEventArgs e) { ConfirmProfileName(); }

        /// <summary>
        /// Validates the trimmed text in this order: empty, forbidden characters, then a name
        /// already used by another item. It stores the name only when all three checks pass, then
        /// selects the next visible item.
        /// </summary>
        private void ConfirmProfileName()
        {
            FileItem selectedItem = lstFiles.SelectedItem as FileItem;
            if (selectedItem != null)
            {
                string profileName = txtProfileName.Text.Trim();
                if (string.IsNullOrEmpty(profileName))
                {
                    MessageBox.Show("请输入剖面名称！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (ContainsInvalidCharacters(profileName))
                {
                    MessageBox.Show("剖面名称不能包含特殊字符：\\ / : * ? \" < > |", "输入错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The comparison is exact and case-sensitive, and the selected item is excluded,
                // so confirming an item's own current name again is allowed. For example, "A1" is
                // rejected if another file already has "A1", but "a1" is accepted.
                bool existsDuplicate = _allFiles.Any(f => f.ProfileName == profileName && f != selectedItem);
                if (existsDuplicate)
                {
                    MessageBox.Show("剖面名称已存在，请使用其他名称！", "重复名称", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                int currentIndex = _filteredFiles.IndexOf(selectedItem);
                selectedItem.ProfileName = profileName;
                // Advancing the selection fires lstFiles_SelectionChanged, which loads the next
                // item's name into the box. The last visible item keeps its selection.
                if (currentIndex >= 0 && currentIndex < _filteredFiles.Count - 1)
                {
                    lstFiles.SelectedIndex = currentIndex + 1;
                }
            }
            else
            {
                MessageBox.Show("未选中任何文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
        }


        /// <summary>
        /// Keeps the name box in step with the selection. Assigning the text here raises
        /// txtProfileName_TextChanged with the new item already selected, so only an item whose
        /// name is already empty is affected.
        /// </summary>
        private void lstFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FileItem selectedItem = lstFiles.SelectedItem as FileItem;
            if (selectedItem != null)
            {
                txtProfileName.Text = selectedItem.ProfileName;
            }
            else
            {
                txtProfileName.Text = "";
            }
            UpdateMoveButtonsState();
        }

        /// <summary>
        /// Checks for the nine characters listed in the warning of ConfirmProfileName. For example,
        /// "A/B" returns true and "A-B" returns false.
        /// </summary>
        private bool ContainsInvalidCharacters(string text)
        {
            char[] invalidChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            return text.Any(c => invalidChars.Contains(c));
        }

        /// <summary>
        /// Also fires when the constructor sets SelectedIndex to 0, so the first view is built
        /// through this handler.
        /// </summary>
        private void cmbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ApplyFilterAndSort();
        }

        /// <summary>
        /// Matching is a lowercase substring test over the file name, path and profile name. An
        /// empty filter matches every item, because every string contains the empty string.
        /// </summary>
        private void ApplyFilterAndSort()
        {
            string filterText = txtFilter.Text.ToLower();
            var query = _allFiles.Where(f =>
                f.FileName.ToLower().Contains(filterText) ||
                f.FilePath.ToLower().Contains(filterText) ||
                f.ProfileName.ToLower().Contains(filterText)
            );
            // The sort is chosen from the selected item's Tag. A missing or unknown tag leaves the
            // query in _allFiles order.
            var sortTag = (cmbSort.SelectedItem as ComboBoxItem)?.Tag?.ToString();
            switch (sortTag)
            {
                // OrderBy is stable, so files with equal names keep their relative _allFiles
                // order.
                case "NameAsc": query = query.OrderBy(f => f.FileName); break;
                case "NameDesc": query = query.OrderByDescending(f => f.FileName); break;
                case "PathAsc": query = query.OrderBy(f => f.FilePath); break;
                case "PathDesc": query = query.OrderByDescending(f => f.FilePath); break;
            }
            // The collection is cleared and refilled rather than replaced, so the list stays bound
            // to the same _filteredFiles instance.
            _filteredFiles.Clear();
            foreach (var item in query.ToList()) _filteredFiles.Add(item);
            UpdateMoveButtonsState();
        }

        /// <summary>
        /// Sets each Index to its 1-based position in _allFiles. For example, the items at
        /// positions 0, 1 and 2 get 1, 2 and 3.
        /// </summary>
        private void ReindexFiles()
        {
            for (int i = 0; i < _allFiles.Count; i++)
            {
                _allFiles[i].Index = i + 1;
            }
        }

        /// <summary>
        /// Calls written as UpdateStatus() with no argument resolve to this overload, because C#
        /// prefers a method that needs no optional parameters.
        /// </summary>
        private void UpdateStatus()
        {
            lblStatus.Content = $"已选择 {_allFiles.Count} 个文件";
        }

        /// <summary>
        /// Save runs three checks before showing the dialog: the list is not empty, every file has
        /// a profile name, and no profile name is repeated. The merge runs only when all three pass
        /// and the user picks a target file.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_allFiles == null || _allFiles.Count == 0)
            {
                MessageBox.Show("请先选择要合并的文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            List<FileItem> filesWithoutProfileName = _allFiles.Where(f => string.IsNullOrEmpty(f.ProfileName)).ToList();
            if (filesWithoutProfileName.Count > 0)
            {
                string missingList = "以下文件未设置剖面名称：\n";
                foreach (var file in filesWithoutProfileName)
                {
                    missingList += $"{file.FileName}\n";
                }
                missingList += "\n请先为所有文件设置剖面名称！";
                MessageBox.Show(missingList, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Grouping is by exact name, so "A1" twice is reported while "A1" and "a1" are not.
            // Each repeated name is listed once, whatever its count.
            var duplicateNames = _allFiles
                .GroupBy(f => f.ProfileName)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();
            if (duplicateNames.Count > 0)
            {
                string duplicateList = "以下剖面名称重复：\n";
                foreach (var name in duplicateNames)
                {
                    duplicateList += $"{name}\n";
                }
                duplicateList += "\n请确保每个剖面名称唯一！";
                MessageBox.Show(duplicateList, "重复名称", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "Word 文档|*.docx",
                DefaultExt = "docx",
                Title = "保存合并后的文档"
            };

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // The three arrays are built from _allFiles in the same order, so element i of
                    // each describes the same file. The merge follows the user's order, not the
                    // sorted or filtered view.
                    string[] filePaths = _allFiles.Select(f => f.FilePath).ToArray();
                    string[] profileNames = _allFiles.Select(f => f.ProfileName).ToArray();
                    FileType[] fileTypes = _allFiles.Select(f => f.FileType).ToArray();
                    WordMergeService.MergeAndFormatFiles(filePaths, profileNames, fileTypes, dialog.FileName);
                    // The merged file is opened only after MergeAndFormatFiles returns, so a merge
                    // that throws skips it and the catch below shows the error.
                    if (chkAutoOpen.IsChecked == true) { OpenFile(dialog.FileName); }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"合并失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void OpenFile(string filePath)
        {
            try
            {
                // UseShellExecute opens the document with whatever program the system associates
                // with .docx.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // A failure to launch only warns the user and gives the path to open by hand. The
                // merged file is already written at this point.
                MessageBox.Show($"无法打开文件：{ex.Message}\n\n请手动打开文件：{filePath}",
                    "打开文件失败", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Each type's preview and validate buttons stay enabled while at least one file of that
        /// type is in _allFiles, whatever is selected.
        /// </summary>
        private void UpdateFileTypeButtons()
        {
            bool hasQimingxing = _allFiles.Any(f => f.FileType == FileType.Qimingxing);
            bool hasMilevel = _allFiles.Any(f => f.FileType == FileType.Milevel);

            btnQimingxingPreview.IsEnabled = hasQimingxing;
            btnQimingxingValidate.IsEnabled = hasQimingxing;
            btnMilevelPreview.IsEnabled = hasMilevel;
            btnMilevelValidate.IsEnabled = hasMilevel;
        }

        /// <summary>
        /// Shows the given text, or the file count when the text is null or empty.
        /// </summary>
        private void UpdateStatus(string statusText = null)
        {
            if (string.IsNullOrEmpty(statusText))
            {
                lblStatus.Content = $"已选择 {_allFiles.Count} 个文件";
            }
            else
            {
                lblStatus.Content = statusText;
            }
        }

        /// <summary>
        /// Only the colour carries the error state: red when isError is set, green otherwise.
        /// </summary>
        private void SetQimingxingStatus(string status, bool isError = false)
        {
            txtQimingxingStatus.Text = status;
            txtQimingxingStatus.Foreground = isError ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Green;
        }

        private void SetMilevelStatus(string status, bool isError = false)
        {
            txtMilevelStatus.Text = status;
            txtMilevelStatus.Foreground = isError ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Green;
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected object is not a FileItem.
        /// </summary>
        private FileItem GetSelectedFile()
        {
            return lstFiles.SelectedItem as FileItem;
        }

        /// <summary>
        /// Only the message for the outcome is used, so callers pass null for the other one.
        /// Failures are logged with no exception attached.
        /// </summary>
        private void ShowOperationResult(bool success, string successMessage, string errorMessage)
        {
            if (success)
            {
                MessageBox.Show(successMessage, "操作成功", MessageBoxButton.OK, MessageBoxImage.Information);
                _logger.Info(successMessage);
            }
            else
            {
                MessageBox.Show(errorMessage, "操作失败", MessageBoxButton.OK, MessageBoxImage.Error);
                _logger.Error(errorMessage, null);
            }
        }

        /// <summary>
        /// Checks the selection and the type before calling the import service. A failed result and
        /// a thrown exception both end with the same red status and an error dialog.
        /// </summary>
        private void btnQimingxingPreview_Click(object sender, RoutedEventArgs e)
        {
            FileItem selectedFile = GetSelectedFile();
            if (selectedFile == null)
            {
                MessageBox.Show("请先选择一个启明星文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (selectedFile.FileType != FileType.Qimingxing)
            {
                MessageBox.Show("请选择启明星类型的文件！", "文件类型错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                SetQimingxingStatus("正在预览...");
                // The result is reported only as success or failure. Nothing from the import is
                // kept or shown beyond its error message.
                ProcessingResult result = _importService.ImportFile(selectedFile.FilePath);

                if (result.Success)
                {
                    SetQimingxingStatus("预览完成");
                    ShowOperationResult(true, $"成功预览文件：{selectedFile.FileName}", null);
                }
                else
                {
                    SetQimingxingStatus("预览失败", true);
                    ShowOperationResult(false, null, result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                SetQimingxingStatus("预览失败", true);
                ShowOperationResult(false, null, $"预览文件时发生错误：{ex.Message}");
            }
        }

        /// <summary>
        /// Runs the same ImportFile call as the Qimingxing preview, and only the status and message
        /// wording differ, so a file that previews without error also validates.
        /// </summary>
        private void btnQimingxingValidate_Click(object sender, RoutedEventArgs e)
        {
            FileItem selectedFile = GetSelectedFile();
            if (selectedFile == null)
            {
                MessageBox.Show("请先选择一个启明星文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (selectedFile.FileType != FileType.Qimingxing)
            {
                MessageBox.Show("请选择启明星类型的文件！", "文件类型错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                SetQimingxingStatus("正在验证...");
                // A successful import is taken as a passed validation.
                ProcessingResult result = _importService.ImportFile(selectedFile.FilePath);

                if (result.Success)
                {
                    SetQimingxingStatus("验证通过");
                    ShowOperationResult(true, $"文件格式验证通过：{selectedFile.FileName}", null);
                }
                else
                {
                    SetQimingxingStatus("验证失败", true);
                    ShowOperationResult(false, null, result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                SetQimingxingStatus("验证失败", true);
                ShowOperationResult(false, null, $"验证文件时发生错误：{ex.Message}");
            }
        }

        /// <summary>
        /// Same structure as the Qimingxing preview, but it accepts only Milevel items and writes
        /// to the Milevel status line.
        /// </summary>
        private void btnMilevelPreview_Click(object sender, RoutedEventArgs e)
        {
            FileItem selectedFile = GetSelectedFile();
            if (selectedFile == null)
            {
                MessageBox.Show("请先选择一个理正文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (selectedFile.FileType != FileType.Milevel)
            {
                MessageBox.Show("请选择理正类型的文件！", "文件类型错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                SetMilevelStatus("正在预览...");
                // For Milevel files this follows the Qimingxing preview path, writing to the
                // Milevel status line instead.
                ProcessingResult result = _importService.ImportFile(selectedFile.FilePath);

                if (result.Success)
                {
                    SetMilevelStatus("预览完成");
                    ShowOperationResult(true, $"成功预览文件：{selectedFile.FileName}", null);
                }
                else
                {
                    SetMilevelStatus("预览失败", true);
                    ShowOperationResult(false, null, result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                SetMilevelStatus("预览失败", true);
                ShowOperationResult(false, null, $"预览文件时发生错误：{ex.Message}");
            }
        }

        /// <summary>
        /// Same structure as the Qimingxing validation, limited to Milevel items. Its outcome comes
        /// from the same ImportFile call that the Milevel preview makes.
        /// </summary>
        private void btnMilevelValidate_Click(object sender, RoutedEventArgs e)
        {
            FileItem selectedFile = GetSelectedFile();
            if (selectedFile == null)
            {
                MessageBox.Show("请先选择一个理正文件！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (selectedFile.FileType != FileType.Milevel)
            {
                MessageBox.Show("请选择理正类型的文件！", "文件类型错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                SetMilevelStatus("正在验证...");
                // The result depends only on the path, so a Milevel item from the database whose
                // table has no FilePath column is imported with an empty path.
                ProcessingResult result = _importService.ImportFile(selectedFile.FilePath);

                if (result.Success)
                {
                    SetMilevelStatus("验证通过");
                    ShowOperationResult(true, $"文件格式验证通过：{selectedFile.FileName}", null);
                }
                else
                {
                    SetMilevelStatus("验证失败", true);
                    ShowOperationResult(false, null, result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                SetMilevelStatus("验证失败", true);
                ShowOperationResult(false, null, $"验证文件时发生错误：{ex.Message}");
            }
        }
    }
}
