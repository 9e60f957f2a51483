/*
 * The same profile, soil, slope, reinforcement and support entities are redefined here, with
 * convenience constructors and a flat ExtendedSupportingInfo that has no base class. The file also
 * describes the table columns for support rows. SupportingColumnConfigManager builds a static
 * dictionary from support-type string to column list once, in its static constructor.
 * GetColumnsForSupportType then returns the three default columns followed by any columns
 * registered for the given type. Each BindingPath string names a property of
 * ExtendedSupportingInfo, so renaming one of those properties means updating the matching string
 * here.
 */
using System;
using System.Collections.Generic;

namespace MyTool.sub_RennetixInfo
{
    /// <summary>
    /// This ProfileInfo has the same shape as the one in the sub_GzzJbzInfo namespace, but it is a
    /// distinct type, so values of one cannot be assigned to the other.
    /// </summary>
    public class ProfileInfo
    {
        // 剖面ID（自增）
        public int ProfileId { get; set; }

        // 剖面序号（1,2,3...）
        public int ProfileIndex { get; set; }

        // 剖面名称
        public string ProfileName { get; set; }

        // 围护结构类型
        public string WallType { get; set; }

        // 坑底开挖深度
        public double FoundationDepth { get; set; }

        // 地面标高
        public double GroundElevation { get; set; }
        
        // 图纸绘制类型
        public string DrawingType { get; set; }
    }

    public class SoilLayer
    {
        // 土层ID（自增）
        public int LayerId { get; set; }

        // 关联剖面ID
        public int ProfileId { get; set; }

        // 土层编号
        public string LayerNo { get; set; }

        // 土层类型
        public string SoilType { get; set; }

        // 土层厚度
        public double SoilThickness { get; set; }

        // 土层重度
        public double SoilDensity { get; set; }

        // 土层内聚力(C)
        public double Soil_C { get; set; }

        // 摩擦角(φ)
        public double Soil_fai { get; set; }

        /// <summary>
        /// Leaves every number at 0 and every string at null.
        /// </summary>
        public SoilLayer() { }

        /// <summary>
        /// Assigns the arguments one-to-one to the properties, with no validation.
        /// </summary>
        public SoilLayer(int layerId, int profileId, string layerNo, string soilType,
            double soilThickness, double soilDensity, double soil_C, double soil_fai)
        {
            LayerId = layerId;
            ProfileId = profileId;
            LayerNo = layerNo;
            SoilType = soilType;
            SoilThickness = soilThickness;
            SoilDensity = soilDensity;
            Soil_C = soil_C;
            Soil_fai = soil_fai;
        }
    }

    public class SlopeInfo
    {
        // 放坡高
        public double SlopeHeight { get; set; }

        // 放坡宽
        public double SlopeWidth { get; set; }

        // 平台宽
        public double PlatformWidth { get; set; }

        /// <summary>
        /// Leaves all three widths and heights at 0.
        /// </summary>
        public SlopeInfo() { }

        public SlopeInfo(double slopeHeight, double slopeWidth, double platformWidth)
        {
            SlopeHeight = slopeHeight;
            SlopeWidth = slopeWidth;
            PlatformWidth = platformWidth;
        }
    }

    public class ReinforcementInfo
    {
        // 加固深度
        public double ReinforcementDepth { get; set; }

        // 加固厚度
        public double ReinforcementThickness { get; set; }

        // 加固宽度
        public double ReinforcementWidth { get; set; }

        /// <summary>
        /// Leaves depth, thickness and width at 0.
        /// </summary>
        public ReinforcementInfo() { }

        public ReinforcementInfo(double reinforcementDepth, double reinforcementThickness, double reinforcementWidth)
        {
            ReinforcementDepth = reinforcementDepth;
            ReinforcementThickness = reinforcementThickness;
            ReinforcementWidth = reinforcementWidth;
        }
    }

    /// <summary>
    /// Declares depth, elevation and type directly instead of inheriting them, so every column
    /// BindingPath resolves on this one class.
    /// </summary>
    public class ExtendedSupportingInfo
    {
        // 支撑ID（自增）
        public int SupportingId { get; set; }

        // 关联剖面ID
        public int ProfileId { get; set; }

        // 创建时间
        public DateTime CreatedTime { get; set; }

        // 支撑深度
        public double SupportingDepth { get; set; }

        // 支撑标高
        public double SupportingElevation { get; set; }

        // 支撑类型
        public string SupportType { get; set; }

        // 混凝土等级（混凝土支撑时有效）
        public string ConcreteGrade { get; set; }

        // 截面高度（混凝土支撑时有效）
        public int SectionHeight { get; set; }

        // 截面宽度（混凝土支撑时有效）
        public int SectionWidth { get; set; }

        // 钢管直径（钢支撑时有效）
        public int SteelDiameter { get; set; }

        // 钢管壁厚（钢支撑时有效）
        public int SteelWallThickness { get; set; }

        // 根数/节数
        public int Count { get; set; }

        /// <summary>
        /// Leaves ID and ProfileId at 0, CreatedTime at DateTime.MinValue, and strings null.
        /// </summary>
        public ExtendedSupportingInfo() { }

        /// <summary>
        /// Sets only the three default-column fields; the ID, the time and the type-specific fields
        /// keep their defaults.
        /// </summary>
        public ExtendedSupportingInfo(double supportingDepth, double supportingElevation, string supportType)
        {
            SupportingDepth = supportingDepth;
            SupportingElevation = supportingElevation;
            SupportType = supportType;
        }
    }

    // 支撑类型列配置类（实现接口）
    public class SupportingColumnConfig : ISupportingColumnConfig
    {
        // 列标题
        public string ColumnHeader { get; set; }
        // 绑定路径
        public string BindingPath { get; set; }
        // 列宽度
        public double ColumnWidth { get; set; } = 80;
        // 数值格式
        public string StringFormat { get; set; } = "";
        // 默认列标识
        public bool IsDefaultColumn { get; set; } = false;

        /// <summary>
        /// Width starts at 80 and format at the empty string from the property initializers, while
        /// header and path stay null.
        /// </summary>
        public SupportingColumnConfig() { }

        /// <summary>
        /// The optional parameters repeat the property defaults, so new SupportingColumnConfig("x",
        /// "y") yields width 80, format "" and isDefault false.
        /// </summary>
        public SupportingColumnConfig(string header, string bindingPath,
            double width = 80, string format = "", bool isDefault = false)
        {
            ColumnHeader = header;
            BindingPath = bindingPath;
            ColumnWidth = width;
            StringFormat = format;
            IsDefaultColumn = isDefault;
        }
    }

    // 配置管理器类（管理接口的静态配置字典）
    public static class SupportingColumnConfigManager
    {
        // 支撑类型配置字典（类型-列配置列表）
        private static readonly Dictionary<string, List<ISupportingColumnConfig>> _supportTypeConfigs;

        // 静态构造函数：初始化默认配置
        static SupportingColumnConfigManager()
        {
            // The dictionary must exist before the Register methods run, because each one writes
            // into it.
            _supportTypeConfigs = new Dictionary<string, List<ISupportingColumnConfig>>();
            // "Default" must be registered, because GetColumnsForSupportType indexes it directly
            // and would throw KeyNotFoundException without it.
            RegisterDefaultColumns();
            RegisterConcreteSupportColumns();
            RegisterSteelSupportColumns();
        }

        // 注册默认列
        private static void RegisterDefaultColumns()
        {
            var defaultColumns = new List<ISupportingColumnConfig>
            {
                new SupportingColumnConfig("支撑深度", "SupportingDepth", isDefault: true),
                new SupportingColumnConfig("支撑标高", "SupportingElevation", isDefault: true),
                new SupportingColumnConfig("支撑类型", "SupportType", isDefault: true)
            };
            // Assignment by indexer overwrites any existing "Default" entry instead of throwing.
            _supportTypeConfigs["Default"] = defaultColumns;
        }

        // 注册混凝土支撑列
        private static void RegisterConcreteSupportColumns()
        {
            // Width 110 overrides the default 80, and "{0}" formats the int values unchanged.
            var concreteColumns = new List<ISupportingColumnConfig>
            {
                new SupportingColumnConfig("混凝土等级", "ConcreteGrade", 110),
                new SupportingColumnConfig("截面高度(mm)", "SectionHeight", 110, "{0}"),
                new SupportingColumnConfig("截面宽度(mm)", "SectionWidth", 110, "{0}")
            };
            // This key is looked up with ordinal, case-sensitive string equality, so the caller's
            // SupportType must match it exactly.
            _supportTypeConfigs["混凝土"] = concreteColumns;
        }

        // 注册钢支撑列
        private static void RegisterSteelSupportColumns()
        {
            var steelColumns = new List<ISupportingColumnConfig>
            {
                new SupportingColumnConfig("钢管直径(mm)", "SteelDiameter", 110, "{0}"),
                new SupportingColumnConfig("壁厚(mm)", "SteelWallThickness", 110, "{0}"),
                new SupportingColumnConfig("根数", "Count", 80, "{0}")
            };
            // A lookup with "钢支撑" yields 3 default plus these 3 columns, giving 6.
            _supportTypeConfigs["钢支撑"] = steelColumns;
        }

        // 根据支撑类型获取配置列列表
        public static List<ISupportingColumnConfig> GetColumnsForSupportType(string supportType)
        {
            // A new list is built on each call, but its entries are references to the objects held
            // in the dictionary, so mutating an entry changes later results.
            var result = new List<ISupportingColumnConfig>();
            // 添加默认列
            result.AddRange(_supportTypeConfigs["Default"]);
            // 添加类型特定列
            if (!string.IsNullOrEmpty(supportType) && _supportTypeConfigs.ContainsKey(supportType))
            {
                // A null, empty or unknown type skips this step, so the result holds only the 3
                // defaults.
                result.AddRange(_supportTypeConfigs[supportType]);
            }
            return result;
        }

        // 扩展：新增支撑类型配置的方法
        public static void RegisterSupportTypeColumns(string supportType,
            List<ISupportingColumnConfig> columns)
        {
            // Null or empty keys are ignored silently, and the IsNullOrEmpty check also keeps a
            // null key from reaching the dictionary, which would throw.
            if (string.IsNullOrEmpty(supportType)) return;

            // An existing type is replaced, not merged, and registering "Default" this way changes
            // the leading columns of every later lookup.
            if (_supportTypeConfigs.ContainsKey(supportType))
            {
                _supportTypeConfigs[supportType] = columns;
            }
            else
            {
                _supportTypeConfigs.Add(supportType, columns);
            }
        }

        // 验证列配置是否有效
        public static bool ValidateColumnConfig(ISupportingColumnConfig config, out string errorMessage)
        {
            // The out parameter must be assigned on every path, so it starts empty and stays empty
            // on success.
            errorMessage = "";

            // The checks run in order and return on the first failure, so only one message is
            // reported even when several fields are invalid.
            if (string.IsNullOrEmpty(config.ColumnHeader))
            {
                errorMessage = "列标题不能为空";
                return false;
            }
            if (string.IsNullOrEmpty(config.BindingPath))
            {
                errorMessage = "绑定路径不能为空";
                return false;
            }
            // Zero counts as invalid, while the default width of 80 passes; StringFormat and
            // IsDefaultColumn are never checked.
            if (config.ColumnWidth <= 0)
            {
                errorMessage = "列宽度必须大于0";
                return false;
            }
            return true;
        }
    }
}
