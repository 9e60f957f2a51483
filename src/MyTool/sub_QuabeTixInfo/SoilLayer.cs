/*
 * Mutable record of one soil layer: two integer ids tying it to a layer and a profile, two text
 * labels, and four numeric soil properties. It holds data only; nothing here checks ranges, links
 * layers to profiles or computes from the values.
 */
namespace MyTool.sub_QuabeTixInfo
{
    /// <summary>
    /// 土层信息类
    /// </summary>
    public class SoilLayer
    {
        /// <summary>
        /// 土层ID
        /// </summary>
        public int LayerId { get; set; }

        /// <summary>
        /// 剖面ID
        /// </summary>
        public int ProfileId { get; set; }

        /// <summary>
        /// 土层编号
        /// </summary>
        public string LayerNo { get; set; }

        /// <summary>
        /// 土层类型
        /// </summary>
        public string SoilType { get; set; }

        /// <summary>
        /// 土层厚度
        /// </summary>
        public double SoilThickness { get; set; }

        /// <summary>
        /// 土层密度
        /// </summary>
        public double SoilDensity { get; set; }

        /// <summary>
        /// 土层内聚力
        /// </summary>
        public double Soil_C { get; set; }

        /// <summary>
        /// 土层内摩擦角
        /// </summary>
        public double Soil_fai { get; set; }

        /// <summary>
        /// Numbers start at 0 and both strings at null, so readers must expect unset labels.
        /// </summary>
        public SoilLayer()
        {
        }

        /// <summary>
        /// The eight arguments map one-to-one and in order onto the properties; swapping two
        /// doubles compiles silently, so keep call sites in this order.
        /// </summary>
        public SoilLayer(int layerId, int profileId, string layerNo, string soilType, double soilThickness,
            double soilDensity, double soil_C, double soil_fai)
        {
            LayerId = layerId;
            ProfileId = profileId;
            // Either label may be null or empty, since neither is checked.
            LayerNo = layerNo;
            SoilType = soilType;
            SoilThickness = soilThickness;
            SoilDensity = soilDensity;
            Soil_C = soil_C;
            Soil_fai = soil_fai;
        }
    }
}
