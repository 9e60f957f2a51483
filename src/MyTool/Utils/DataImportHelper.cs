/*
 * Runs a fixed validate, fetch and convert sequence for one profile's parameter dictionary, and
 * reports each step through a static progress event. ImportProfileData checks the id, the
 * connection object and, optionally, the wall type with DataImportValidator. It then pulls the
 * data through the caller's delegate, rejects an empty result and converts the length entries in
 * place with UnitStandard. Every outcome comes back as an ImportResult instead of an exception.
 * The parameter getters read numbers from the returned dictionary and fall back to a default.
 */
using System;
using System.Collections.Generic;

namespace MyTool.Utils
{
    /// <summary>
    /// 数据导入进度状态
    /// </summary>
    public enum ImportState
    {
        /// <summary>
        /// ImportProfileData raises the states from Validating to Completed in declaration order,
        /// and Failed on any early exit; it never raises Idle or Cancelled.
        /// </summary>
        Idle,           // 空闲
        Validating,     // 正在验证参数
        Connecting,     // 正在连接数据库
        Querying,       // 正在查询数据
        Processing,     // 正在处理数据
        Converting,     // 正在转换数据格式
        Updating,       // 正在更新界面
        Completed,      // 完成
        Failed,         // 失败
        Cancelled       // 已取消
    }

    /// <summary>
    /// 数据导入进度事件参数
    /// </summary>
    public class ImportProgressEventArgs : EventArgs
    {
        public ImportState State { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The values ImportProfileData sends are 10, 20, 40, 60, 80, 90 and 100; a Failed event
        /// always carries 0.
        /// </summary>
        public int Progress { get; set; }  // 0-100
        /// <summary>
        /// Set only on Failed events, where it holds the same exception stored in
        /// ImportResult.Error.
        /// </summary>
        public Exception Error { get; set; }
    }

    /// <summary>
    /// 数据导入结果
    /// </summary>
    public class ImportResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Stays null unless Success is true; on success it is the same dictionary the data
        /// delegate returned, already converted to metres.
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
        public Exception Error { get; set; }
        public List<string> Warnings { get; set; }

        public ImportResult()
        {
            // Created empty so callers can read Warnings.Count without a null check;
            // ImportProfileData never adds to it.
            Warnings = new List<string>();
        }
    }

    /// <summary>
    /// 数据导入验证器
    /// </summary>
    public class DataImportValidator
    {
        /// <summary>
        /// 验证剖面ID是否有效
        /// </summary>
        public static bool ValidateProfileId(int profileId, out string errorMessage)
        {
            // Zero and negative ids both fail.
            if (profileId <= 0)
            {
                errorMessage = "无效的剖面ID，请先选择一个剖面";
                return false;
            }
            // An out parameter must be assigned on every path, so success reports null.
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// 验证数据库连接是否可用
        /// </summary>
        public static bool ValidateDatabaseConnection(object databaseManager, out string errorMessage)
        {
            // Only a null check; the object is not inspected or contacted.
            if (databaseManager == null)
            {
                errorMessage = "数据库连接未初始化";
                return false;
            }
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// 验证围护类型是否支持
        /// </summary>
        public static bool ValidateWallType(string wallType, string[] supportedTypes, out string errorMessage)
        {
            if (string.IsNullOrEmpty(wallType))
            {
                errorMessage = "围护类型为空";
                return false;
            }

            // A null or empty list accepts any non-empty wall type.
            if (supportedTypes != null && supportedTypes.Length > 0)
            {
                bool isSupported = false;
                foreach (var supportedType in supportedTypes)
                {
                    // Ordinal case-insensitive, so "smw工法" matches "SMW工法".
                    if (wallType.Equals(supportedType, StringComparison.OrdinalIgnoreCase))
                    {
                        isSupported = true;
                        break;
                    }
                }

                if (!isSupported)
                {
                    // The message lists every supported type joined by "、", e.g. "灌注桩、钻孔灌注桩".
                    errorMessage = $"当前选择的剖面类型为\"{wallType}\"，仅支持：{string.Join("、", supportedTypes)}";
                    return false;
                }
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// 验证数据是否存在
        /// </summary>
        public static bool ValidateDataExists(Dictionary<string, string> data, out string errorMessage)
        {
            // A null dictionary and a dictionary with zero entries are both treated as no data.
            if (data == null || data.Count == 0)
            {
                errorMessage = "未找到该剖面的参数数据";
                return false;
            }
            errorMessage = null;
            return true;
        }
    }

    /// <summary>
    /// 数据导入助手类
    /// 提供统一的数据导入流程、验证、异常处理和进度反馈
    /// </summary>
    public static class DataImportHelper
    {
        /// <summary>
        /// Static, so each subscriber hears every import in the process; handlers run synchronously
        /// on the caller's thread, with null as the sender.
        /// </summary>
        public static event EventHandler<ImportProgressEventArgs> ProgressChanged;

        private static void OnProgressChanged(ImportState state, string message, int progress = 0, Exception error = null)
        {
            // Does nothing when there are no subscribers.
            ProgressChanged?.Invoke(null, new ImportProgressEventArgs
            {
                State = state,
                Message = message,
                Progress = progress,
                Error = error
            });
        }

        /// <summary>
        /// 导入剖面数据（统一入口）
        /// </summary>
        public static ImportResult ImportProfileData(
            int profileId,
            object databaseManager,
            Func<int, Dictionary<string, string>> getDataFunc,
            string[] supportedWallTypes = null,
            string wallType = null)
        {
            var result = new ImportResult();

            // Progress events are raised inside the try, so a subscriber that throws ends the
            // import as a failed result and does not propagate.
            try
            {
                // 步骤1：验证剖面ID
                OnProgressChanged(ImportState.Validating, "正在验证参数...", 10);
                // Each validation failure stores its own exception type: ArgumentException,
                // InvalidOperationException, NotSupportedException or DataNotFoundException.
                // Callers can tell the failing step from the type.
                if (!DataImportValidator.ValidateProfileId(profileId, out string errorMessage))
                {
                    result.Success = false;
                    result.Message = errorMessage;
                    result.Error = new ArgumentException(errorMessage);
                    OnProgressChanged(ImportState.Failed, errorMessage, 0, result.Error);
                    return result;
                }

                // 步骤2：验证数据库连接
                OnProgressChanged(ImportState.Connecting, "正在验证数据库连接...", 20);
                if (!DataImportValidator.ValidateDatabaseConnection(databaseManager, out errorMessage))
                {
                    result.Success = false;
                    result.Message = errorMessage;
                    result.Error = new InvalidOperationException(errorMessage);
                    OnProgressChanged(ImportState.Failed, errorMessage, 0, result.Error);
                    return result;
                }

                // 步骤3：验证围护类型（如果提供了）
                if (!string.IsNullOrEmpty(wallType) && supportedWallTypes != null)
                {
                    // The wall-type check runs only when both wallType is non-empty and
                    // supportedWallTypes is non-null; otherwise it is skipped.
                    if (!DataImportValidator.ValidateWallType(wallType, supportedWallTypes, out errorMessage))
                    {
                        result.Success = false;
                        result.Message = errorMessage;
                        result.Error = new NotSupportedException(errorMessage);
                        OnProgressChanged(ImportState.Failed, errorMessage, 0, result.Error);
                        return result;
                    }
                }

                // 步骤4：查询数据
                OnProgressChanged(ImportState.Querying, "正在查询数据...", 40);
                // A null getDataFunc throws NullReferenceException here, and the catch below turns
                // it into a failed result.
                var data = getDataFunc.Invoke(profileId);

                // 步骤5：处理数据
                OnProgressChanged(ImportState.Processing, "正在处理数据...", 60);

                // 步骤6：验证数据是否存在
                if (!DataImportValidator.ValidateDataExists(data, out errorMessage))
                {
                    result.Success = false;
                    result.Message = errorMessage;
                    result.Error = new DataNotFoundException(errorMessage);
                    OnProgressChanged(ImportState.Failed, errorMessage, 0, result.Error);
                    return result;
                }

                // 步骤7：标准化数据格式（长度参数统一为米）
                OnProgressChanged(ImportState.Converting, "正在标准化数据格式...", 80);
                // Rewrites the dictionary in place, so the object returned by getDataFunc is
                // changed as well.
                UnitStandard.StandardizeParametersToMeters(data);

                // 步骤8：更新界面
                OnProgressChanged(ImportState.Updating, "正在更新界面...", 90);

                result.Success = true;
                result.Data = data;
                result.Message = "数据导入成功";
                OnProgressChanged(ImportState.Completed, "数据导入完成", 100);

                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                // The result message gets a prefix, while the Failed event receives the bare
                // ex.Message.
                result.Message = $"导入数据失败：{ex.Message}";
                result.Error = ex;
                OnProgressChanged(ImportState.Failed, ex.Message, 0, ex);
                return result;
            }
        }

        /// <summary>
        /// 安全获取参数值
        /// </summary>
        public static string GetParameter(Dictionary<string, string> data, string key, string defaultValue = "")
        {
            // A null dictionary or an empty key returns the default without a lookup.
            if (data == null || string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            if (!data.ContainsKey(key))
            {
                return defaultValue;
            }

            // A key that is present with a null value returns null, not the default.
            return data[key];
        }

        /// <summary>
        /// 安全获取数值参数
        /// </summary>
        public static double GetParameterAsDouble(Dictionary<string, string> data, string key, double defaultValue = 0)
        {
            // A missing key round-trips the default through ToString and TryParse. A present but
            // unparseable value, such as "abc" with default 1.5, returns 1.5.
            var value = GetParameter(data, key, defaultValue.ToString());
            return double.TryParse(value, out double result) ? result : defaultValue;
        }

        /// <summary>
        /// 安全获取整数参数
        /// </summary>
        public static int GetParameterAsInt(Dictionary<string, string> data, string key, int defaultValue = 0)
        {
            var value = GetParameter(data, key, defaultValue.ToString());
            // Same fallback rules as the double version; "3.7" fails int parsing and yields the
            // default.
            return int.TryParse(value, out int result) ? result : defaultValue;
        }

        /// <summary>
        /// 将米转换为毫米
        /// </summary>
        public static double ConvertMeterToMillimeter(double valueInMeters)
        {
            // Example: 0.8 m gives 800 mm.
            return valueInMeters * 1000.0;
        }

        /// <summary>
        /// 将毫米转换为米
        /// </summary>
        public static double ConvertMillimeterToMeter(double valueInMillimeters)
        {
            // Example: 800 mm gives 0.8 m.
            return valueInMillimeters / 1000.0;
        }
    }

    /// <summary>
    /// 数据未找到异常
    /// </summary>
    public class DataNotFoundException : Exception
    {
        /// <summary>
        /// Raised by ImportProfileData only when the fetched dictionary is null or empty, and it is
        /// returned in ImportResult.Error, not thrown.
        /// </summary>
        public DataNotFoundException(string message) : base(message) { }
    }
}
