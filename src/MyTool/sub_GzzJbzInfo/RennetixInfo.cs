/*
 * Plain data classes describe one excavation cross-section: its header (ProfileInfo), slope,
 * reinforcement, support rows and soil layers, plus GzzJbzData, a flat record of one profile's
 * wall and pile values. Nothing here computes or validates anything, and the only logic is
 * SoilLayer's field-copying constructor. ExtendedSupportingInfo inherits SupportingInfo, so its
 * depth, elevation and type come from the base class, and it adds an ID and a ProfileId. SoilLayer
 * and ExtendedSupportingInfo carry a ProfileId whose comments name it as the link to the profile's
 * ID, but no code here enforces that link.
 */
using System;

namespace MyTool.sub_GzzJbzInfo
{
    // 剖面信息实体类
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

    // 放坡信息实体类（无增量字段）
    public class SlopeInfo
    {
        // 放坡高
        public double SlopeHeight { get; set; }

        // 放坡宽
        public double SlopeWidth { get; set; }

        // 平台宽
        public double PlatformWidth { get; set; }
    }

    // 加固信息实体类（无增量字段）
    public class ReinforcementInfo
    {
        // 加固深度
        public double ReinforcementDepth { get; set; }

        // 加固厚度
        public double ReinforcementThickness { get; set; }

        // 加固宽度
        public double ReinforcementWidth { get; set; }
    }

    // 支撑信息实体类（扩展支撑类，无增量字段）
    public class SupportingInfo
    {
        // 支撑深度
        public double SupportingDepth { get; set; }

        // 支撑标高
        public double SupportingElevation { get; set; }

        // 支撑类型
        public string SupportType { get; set; }
    }

    // 土层信息实体类（保留增量ID）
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

        // 无参构造函数（用于序列化/反序列化）
        public SoilLayer() { }

        // 带参构造函数（方便快速初始化）
        public SoilLayer(int layerId, int profileId, string layerNo, string soilType, 
            double soilThickness, double soilDensity, double soil_C, double soil_fai)
        {
            // Copies each argument into the property of the same meaning, in parameter order, with
            // no checks, so a negative thickness or a null soil type is stored as given.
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

    // 扩展支撑信息类（包含所有支撑类型字段和增量字段）
    public class ExtendedSupportingInfo : SupportingInfo
    {
        // 支撑ID（自增）
        public int SupportingId { get; set; }

        // 关联剖面ID
        public int ProfileId { get; set; }

        // 创建时间
        public DateTime CreatedTime { get; set; }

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
    }

    // 单个剖面的完整数据
    public class GzzJbzData
    {
        // 剖面主键ID
        public int ProfileId { get; set; }

        // 剖面名称
        public string ProfileName { get; set; }

        // 围护结构类型
        public string WallType { get; set; }

        // 坑底开挖深度
        public double FoundationDepth { get; set; }

        // 地面标高
        public double GroundElevation { get; set; }

        // 桩顶标高
        public double PileTopElevation { get; set; }

        // 桩长
        public double PileLength { get; set; }

        // 桩直径
        public double PileDiameter { get; set; }

        // 桩间距
        public double PileSpacing { get; set; }

        // 块名
        public string BlockName { get; set; }

        // 块中心文本
        public string BlockCenterText { get; set; }

        /// <summary>
        /// JBPileLength is a double kept apart from PileLength, and nothing in this class keeps the
        /// two in step.
        /// </summary>
        public double JBPileLength { get; set; }

        /// <summary>
        /// JBPileDiameter is independent of PileDiameter, and unset values stay 0.
        /// </summary>
        public double JBPileDiameter { get; set; }

        /// <summary>
        /// JBPileSpacing is independent of both PileSpacing and PileSpacingValue.
        /// </summary>
        public double JBPileSpacing { get; set; }

        // 桩排数
        public int RowofPile { get; set; }

        /// <summary>
        /// WeakHardeningDepth is a plain double with no range check, and it defaults to 0 when
        /// never set.
        /// </summary>
        public double WeakHardeningDepth { get; set; }

        /// <summary>
        /// JBBlockName is a string kept separately from BlockName, and it is null until assigned.
        /// </summary>
        public string JBBlockName { get; set; }

        /// <summary>
        /// JBBlockCenterText is a string kept separately from BlockCenterText.
        /// </summary>
        public string JBBlockCenterText { get; set; }

        /// <summary>
        /// PileSpacingValue is a second spacing double beside PileSpacing, and the class keeps no
        /// relation between them.
        /// </summary>
        public double PileSpacingValue { get; set; }

        /// <summary>
        /// JbzKind is a free string, and no set of allowed values is checked here.
        /// </summary>
        public string JbzKind { get; set; }
    }
}
