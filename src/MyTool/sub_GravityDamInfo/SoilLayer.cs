/*
 * Describes one soil layer with its ids, layer number, soil type, thickness, density and the
 * Soil_C and Soil_fai values, all as settable properties without validation.
 */
namespace MyTool.sub_GravityDamInfo
{
    // 土层信息类
    public class SoilLayer
    {
        // 属性定义
        public int LayerId { get; set; }          // 用于数据库中的层ID
        public int ProfileId { get; set; }        // 关联到GravityDam表的ID
        public string LayerNo { get; set; }
        public string SoilType { get; set; }
        public double SoilThickness { get; set; }
        public double SoilDensity { get; set; }
        public double Soil_C { get; set; }
        public double Soil_fai { get; set; }

        // 默认构造函数
        public SoilLayer()
        {
        }

        // 带参数构造函数
        public SoilLayer(int layerId, int profileId, string layerNo, string soilType,
                        double soilThickness, double soilDensity, double soil_C, double soil_fai)
        {
            // Arguments are copied one to one. The parameterless constructor leaves numbers at 0
            // and strings null, so an object filled by properties has only the values explicitly
            // set.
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
