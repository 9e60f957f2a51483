/*
 * Plain data classes hold the values for a profile, its slope, reinforcement and supporting data,
 * and its soil layers, with no behaviour beyond storing properties. The classes hold no references
 * to each other. Only SoilLayer and ExtendedSupportingInfo carry a ProfileId that can tie a record
 * back to a ProfileInfo. Nothing validates the values, so strings start null and numbers start at
 * zero until they are set.
 */
using System;

namespace MyTool.sub_JbzHxgInfo
{
    // 数据实体类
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

    public class SlopeInfo
    {
        public double SlopeHeight { get; set; }
        public double SlopeWidth { get; set; }
        public double PlatformWidth { get; set; }
    }

    public class ReinforcementInfo
    {
        public double ReinforcementDepth { get; set; }
        public double ReinforcementThickness { get; set; }
        public double ReinforcementWidth { get; set; }
    }

    public class SupportingInfo
    {
        public double SupportingDepth { get; set; }
        public double SupportingElevation { get; set; }
        public string SupportType { get; set; }
    }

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
        /// Leaves every property at its default value, so callers must fill it with an object
        /// initializer or by assigning each property.
        /// </summary>
        public SoilLayer() { }

        /// <summary>
        /// Copies each argument into its property without checks. Several arguments share a type,
        /// so swapping soilThickness and soilDensity would still compile but store the wrong
        /// values.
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

    /// <summary>
    /// Adds an identity, a ProfileId link, a creation time and section and steel sizes to the
    /// depth, elevation and type inherited from SupportingInfo.
    /// </summary>
    public class ExtendedSupportingInfo : SupportingInfo
    {
        public int SupportingId { get; set; }
        public int ProfileId { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue; nothing in this class sets it.
        /// </summary>
        public DateTime CreatedTime { get; set; }
        public string ConcreteGrade { get; set; }
        public int SectionHeight { get; set; }
        public int SectionWidth { get; set; }
        public int SteelDiameter { get; set; }
        public int SteelWallThickness { get; set; }
        public int Count { get; set; }
    }
    // 类定义结束
}
