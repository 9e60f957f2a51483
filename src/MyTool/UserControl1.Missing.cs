using System;
using System.Linq;

namespace MyTool
{
    public partial class UserControl1
    {
        /// <summary>
        /// H型钢宽度（mm）：型号文字"高*宽*腹板厚*翼缘厚"的第一项，如 "700*300*13*24" 为 700；
        /// 无法识别时按 CreateRENNETIXPileBlock 绘制的 700 型截面取 700
        /// </summary>
        private static double ParseHSteelWidth(string hType)
        {
            string first = (hType ?? "").Split('*').First().Trim();
            return double.TryParse(first, out double width) && width > 0 ? width : 700;
        }

        /// <summary>
        /// U型板桩截面高度（mm），与 CreateRENNETIXPileBlock 中的截面轮廓一致：1268 型 369，865 型 219；其他类型为 0
        /// </summary>
        private static double ParseUPileHeight(string uType)
        {
            if (uType == null) return 0;
            if (uType.Contains("1268")) return 369;
            if (uType.Contains("865")) return 219;
            return 0;
        }
    }
}
