/*
 * Data holder for one soil layer, linked to a profile through ProfileId, with thickness, density,
 * Soil_C and Soil_fai kept as doubles.
 */
namespace MyTool.sub_DrawSoilInfo
{
    /// <summary>
    /// 土层信息类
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

        public SoilLayer() { }

        /// <summary>
        /// Copies each argument into the property of the same name; the parameterless constructor
        /// leaves strings null and numbers zero.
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
