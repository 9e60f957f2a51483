namespace MyTool.sub_启明星信息导入
{
    /// <summary>
    /// 土层信息类
    /// </summary>
    public class SoilLayer
    {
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
    }
}
