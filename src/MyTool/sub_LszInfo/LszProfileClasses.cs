/*
 * This namespace declares the same class names as MyTool.sub_JbzHxgInfo, but they are separate
 * types. Here SupportingInfo itself carries SupportingId, ProfileId and CreatedTime, so a base
 * instance can already be keyed to a profile, and ExtendedSupportingInfo adds only the concrete
 * and section fields. As in the other set, no class validates its data or references another.
 * Strings default to null and numbers to zero until they are assigned.
 */
using System;

namespace MyTool.sub_LszInfo
{
    /// <summary>
    /// 轮廓信息类
    /// </summary>
    public class ProfileInfo
    {
        public int ProfileId { get; set; }
        public int ProfileIndex { get; set; }
        public string ProfileName { get; set; }
        public string WallType { get; set; }
        public double FoundationDepth { get; set; }
        public double GroundElevation { get; set; }
        public string DrawingType { get; set; }
    }

    /// <summary>
    /// 边坡信息类
    /// </summary>
    public class SlopeInfo
    {
        public double SlopeHeight { get; set; }
        public double SlopeWidth { get; set; }
        public double PlatformWidth { get; set; }
    }

    /// <summary>
    /// 加固信息类
    /// </summary>
    public class ReinforcementInfo
    {
        public double ReinforcementDepth { get; set; }
        public double ReinforcementThickness { get; set; }
        public double ReinforcementWidth { get; set; }
    }

    /// <summary>
    /// 支护信息类
    /// </summary>
    public class SupportingInfo
    {
        /// <summary>
        /// SupportingId and ProfileId are plain ints that default to 0, so a record that has never
        /// been keyed looks the same as one whose id is 0.
        /// </summary>
        public int SupportingId { get; set; }
        public int ProfileId { get; set; }
        public double SupportingDepth { get; set; }
        public double SupportingElevation { get; set; }
        public string SupportType { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue when it is not set; nothing shown here fills it in.
        /// </summary>
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// 扩展支护信息类（包含额外字段）
    /// </summary>
    public class ExtendedSupportingInfo : SupportingInfo
    {
        /// <summary>
        /// These fields sit on top of every base property, so an ExtendedSupportingInfo can be used
        /// wherever a SupportingInfo is expected. Section and steel sizes are whole ints.
        /// </summary>
        public string ConcreteGrade { get; set; }
        public int SectionHeight { get; set; }
        public int SectionWidth { get; set; }
        public int SteelDiameter { get; set; }
        public int SteelWallThickness { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// 土层数据类
    /// </summary>
    public class SoilLayer
    {
        public int LayerId { get; set; }
        public int ProfileId { get; set; }
        public string LayerNo { get; set; }
        public string SoilType { get; set; }
        public double SoilThickness { get; set; }
        public double SoilDensity { get; set; }
        public double Soil_C { get; set; }
        public double Soil_fai { get; set; }

        /// <summary>
        /// Leaves all eight properties at their defaults for callers that assign them one by one.
        /// </summary>
        public SoilLayer() { }

        /// <summary>
        /// Assigns each argument to its property in order, with no range or null checks. A wrong
        /// argument order among the same-typed doubles still compiles.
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
}
