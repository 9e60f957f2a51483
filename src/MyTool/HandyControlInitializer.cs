/*
 * Merges the HandyControl skin and theme dictionaries into the running WPF application's resources
 * once per process. Access to the class first runs the static constructor, which calls Initialize.
 * Initialize skips the work when no Application exists and swallows errors, while
 * InitializeHandyControl throws in both cases. Both methods share one flag and one lock, and use a
 * double check so only the first successful caller merges the dictionaries.
 */
using System;

namespace MyTool
{
    /// <summary>
    /// HandyControl 初始化器
    /// </summary>
    public static class HandyControlInitializer
    {
        /// <summary>
        /// The flag is set only after a successful merge or when the skin is found already merged.
        /// A failed or skipped attempt leaves it false, so later calls can retry.
        /// </summary>
        private static bool _isInitialized = false;
        private static readonly object _lock = new object();

        /// <summary>
        /// 静态构造函数，自动初始化 HandyControl
        /// </summary>
        static HandyControlInitializer()
        {
            // This runs before the first member access. If no Application exists yet, nothing is
            // merged and a later explicit Initialize can still succeed.
            Initialize();
        }

        /// <summary>
        /// 初始化 HandyControl
        /// </summary>
        public static void Initialize()
        {
            if (_isInitialized)
                return;

            // InitializeHandyControl locks the same object again from inside this lock. Monitor
            // locks are re-entrant for the owning thread, so this nesting does not deadlock.
            lock (_lock)
            {
                if (_isInitialized)
                    return;

                try
                {
                    // 检查是否在 Application.Current 上下文中
                    if (System.Windows.Application.Current == null)
                        return;

                    // Any exception rethrown by this call is caught just below and discarded.
                    InitializeHandyControl();
                }
                catch (Exception)
                {
                    // 静默失败，不影响宿主插件
                }
            }
        }

        /// <summary>
        /// 手动触发 HandyControl 资源加载（如有需要）
        /// </summary>
        public static void InitializeHandyControl()
        {
            // The null check comes before the flag check, so this throws whenever there is no
            // Application, even if initialization happened earlier.
            if (System.Windows.Application.Current == null)
                throw new System.InvalidOperationException("Application.Current 为 null，无法初始化 HandyControl");

            if (_isInitialized)
                return;

            lock (_lock)
            {
                if (_isInitialized)
                    return;

                try
                {
                    var resources = System.Windows.Application.Current.Resources;

                    // 检查 HandyControl 资源是否已合并
                    bool hasHandyControl = IsResourceMerged(resources, "pack://application:,,,/HandyControl;component/Themes/SkinDefault.xaml");

                    // Only the skin URI is checked. When it is found, neither dictionary is added,
                    // but the class is still marked initialized.
                    if (!hasHandyControl)
                    {
                        // 先加载 SkinDefault.xaml
                        var skinDict = (System.Windows.ResourceDictionary)System.Windows.Application.LoadComponent(
                            new System.Uri("pack://application:,,,/HandyControl;component/Themes/SkinDefault.xaml", System.UriKind.Absolute));
                        resources.MergedDictionaries.Add(skinDict);

                        // 再加载 Theme.xaml
                        var themeDict = (System.Windows.ResourceDictionary)System.Windows.Application.LoadComponent(
                            new System.Uri("pack://application:,,,/HandyControl;component/Themes/Theme.xaml", System.UriKind.Absolute));
                        // Theme is added after Skin, and WPF searches merged dictionaries from the
                        // last added back to the first, so Theme's entries win on duplicate keys.
                        resources.MergedDictionaries.Add(themeDict);
                    }

                    _isInitialized = true;
                }
                catch (Exception ex)
                {
                    // 记录错误但不影响宿主插件
                    System.Diagnostics.Debug.WriteLine($"HandyControl 初始化失败: {ex.Message}");
                    // A bare throw keeps the original stack trace, and the flag stays false.
                    throw; // 重新抛出异常以便调用者可以响应
                }
            }
        }

        /// <summary>
        /// 检查资源是否已合并
        /// </summary>
        private static bool IsResourceMerged(System.Windows.ResourceDictionary resources, string resourceUri)
        {
            if (resources == null || resources.MergedDictionaries == null)
                return false;

            foreach (var dict in resources.MergedDictionaries)
            {
                // Null entries and dictionaries without a Source are skipped, and the URI
                // comparison ignores case.
                if (dict != null && dict.Source != null && dict.Source.ToString().Equals(resourceUri, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
