/*
 * Holds the unit symbols and length conversions that the import path relies on. Its main entry,
 * StandardizeParametersToMeters, rewrites a parameter dictionary in place so that each known
 * length entry holds a two-decimal metre value with its companion "<name>_单位" key set to "m". It
 * uses ConvertToMeter to read the source unit. Both ConvertToMeter and NormalizeUnit treat
 * anything they do not recognise as metres.
 */
using System;
using System.Collections.Generic;

namespace MyTool.Utils
{
    /// <summary>
    /// 单位标准类
    /// 定义统一的RiskInitService单位标准
    /// </summary>
    public static class UnitStandard
    {
        /// <summary>
        /// 长度单位 - 米（标准单位）
        /// </summary>
        public const string Length_Meter = "m";
        
        /// <summary>
        /// 长度单位 - 毫米
        /// </summary>
        public const string Length_Millimeter = "mm";
        
        /// <summary>
        /// 面积单位 - 平方米
        /// </summary>
        public const string Area_SquareMeter = "m²";
        
        /// <summary>
        /// 体积单位 - 立方米
        /// </summary>
        public const string Volume_CubicMeter = "m³";
        
        /// <summary>
        /// 力单位 - 千牛
        /// </summary>
        public const string Force_Kilonewton = "kN";
        
        /// <summary>
        /// 压力单位 - 千帕
        /// </summary>
        public const string Pressure_Kilopascal = "kPa";
        
        /// <summary>
        /// 角度单位 - 度
        /// </summary>
        public const string Angle_Degree = "°";
        
        /// <summary>
        /// 比例单位 - 百分比
        /// </summary>
        public const string Ratio_Percent = "%";
        
        /// <summary>
        /// 长度参数名称列表
        /// </summary>
        private static readonly string[] LengthParameterNames = new[]
        {
            "桩长",
            "桩径",
            "桩间距",
            "顶标高",
            "底标高",
            "截水帷幕嵌入深度",
            "截水帷幕桩径",
            "截水帷幕搭接长度",
            "搅拌桩桩径",
            "搅拌桩搭接长度",
            "搅拌桩长",
            "H型钢",
            "板桩1",
            "板桩2"
        };
        
        #region 格式化方法
        
        /// <summary>
        /// 格式化长度值
        /// </summary>
        /// <param name="valueInMeters">米为单位的值</param>
        /// <param name="targetUnit">目标单位</param>
        /// <param name="decimals">小数位数</param>
        /// <returns>格式化后的字符串</returns>
        public static string FormatLength(double valueInMeters, LengthUnit targetUnit = LengthUnit.Meter, int decimals = 2)
        {
            // The millimetre branch ignores decimals and always rounds to a whole number, e.g. 0.8
            // gives "800 mm". Any other LengthUnit value prints metres.
            if (targetUnit == LengthUnit.Millimeter)
            {
                double valueInMm = valueInMeters * 1000;
                return $"{valueInMm:F0} {Length_Millimeter}";
            }
            else
            {
                // e.g. 12.5 with the default two decimals gives "12.50 m".
                return $"{valueInMeters.ToString($"F{decimals}")} {Length_Meter}";
            }
        }
        
        /// <summary>
        /// 格式化数值
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="unit">单位</param>
        /// <param name="decimals">小数位数</param>
        /// <returns>格式化后的字符串</returns>
        public static string FormatValue(double value, string unit, int decimals = 2)
        {
            // The unit is appended after a space even when it is empty, e.g. FormatValue(3, "")
            // gives "3.00 ".
            return $"{value.ToString($"F{decimals}")} {unit}";
        }
        
        #endregion
        
        #region 单位转换方法
        
        /// <summary>
        /// 毫米转米
        /// </summary>
        public static double MmToMeter(double mm)
        {
            return mm / 1000.0;
        }
        
        /// <summary>
        /// 米转毫米
        /// </summary>
        public static double MeterToMm(double meter)
        {
            return meter * 1000.0;
        }
        
        /// <summary>
        /// 将任意长度单位转换为米
        /// </summary>
        /// <param name="value">原始值</param>
        /// <param name="unit">原始单位（"m"/"米" 或 "mm"/"毫米"）</param>
        /// <returns>米为单位的值</returns>
        public static double ConvertToMeter(double value, string unit)
        {
            // A null or empty unit is read as metres, so the value passes through.
            if (string.IsNullOrEmpty(unit))
            {
                return value;
            }
            
            // Trimming and lowercasing let " MM " match "mm": 800 with " MM " gives 0.8. Unknown
            // units such as "cm" reach the default branch and come back unchanged.
            switch (unit.Trim().ToLower())
            {
                case Length_Millimeter:
                case "毫米":
                    return value / 1000.0;
                case Length_Meter:
                case "米":
                default:
                    return value;
            }
        }
        
        /// <summary>
        /// 标准化单位字符串
        /// </summary>
        /// <param name="unit">原始单位字符串</param>
        /// <returns>标准化后的单位（"m" 或 "mm"）</returns>
        public static string NormalizeUnit(string unit)
        {
            // Null or empty maps to "m"; so does any unrecognised unit, matching ConvertToMeter's
            // default.
            if (string.IsNullOrEmpty(unit))
            {
                return Length_Meter;
            }
            
            switch (unit.Trim().ToLower())
            {
                case Length_Millimeter:
                case "毫米":
                    return Length_Millimeter;
                case Length_Meter:
                case "米":
                default:
                    return Length_Meter;
            }
        }
        
        #endregion
        
        #region 字典参数处理
        
        /// <summary>
        /// 将剖面参数字典中的长度参数统一转换为米
        /// </summary>
        /// <param name="parameters">参数字典（包含参数名和单位）</param>
        /// <remarks>
        /// 转换后，所有长度参数的值都是以米为单位，
        /// 并且单位标记也统一为"m"
        /// </remarks>
        public static void StandardizeParametersToMeters(Dictionary<string, string> parameters)
        {
            // Only the fourteen names in LengthParameterNames are examined; all other keys are
            // left as they are.
            if (parameters == null)
            {
                return;
            }
            
            // 遍历长度参数名称列表
            foreach (var paramName in LengthParameterNames)
            {
                // 检查是否存在该参数及其单位标记
                if (parameters.ContainsKey(paramName) && 
                    parameters.ContainsKey($"{paramName}_单位"))
                {
                    // 获取原始值和单位
                    string valueStr = parameters[paramName];
                    // An entry is converted only when both the value key and "<name>_单位" exist and
                    // the value parses. Otherwise value and unit stay untouched. On conversion the
                    // value becomes two decimals, e.g. 16 with "mm" gives "0.02", and the unit
                    // becomes "m".
                    string unitStr = parameters[$"{paramName}_单位"];
                    
                    // 解析数值
                    if (double.TryParse(valueStr, out double valueOriginal))
                    {
                        // 转换为米
                        double valueInMeters = ConvertToMeter(valueOriginal, unitStr);
                        
                        // 更新参数值（统一保留2位小数）
                        parameters[paramName] = valueInMeters.ToString("F2");
                        
                        // 更新单位标记为"m"
                        parameters[$"{paramName}_单位"] = Length_Meter;
                    }
                }
            }
        }
        
        #endregion
    }
}
