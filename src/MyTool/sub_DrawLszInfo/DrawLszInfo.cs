/*
 * Three mutable holders carry slope, reinforcement and support values with no logic or checks; the
 * support holder adds concrete, section, steel and count properties to the SupportingInfo members
 * it inherits.
 */
using Spire.Doc;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;

namespace MyTool.sub_DrawLszInfo
{
    // 边坡信息类
    public class SlopeInfo
    {
        /// <summary>
        /// Setters accept any double, including negatives; unset values stay 0.
        /// </summary>
        public double SlopeHeight { get; set; }
        public double SlopeWidth { get; set; }
        public double PlatformWidth { get; set; }
    }

    // 加筋信息类
    public class ReinforcementInfo
    {
        public double ReinforcementDepth { get; set; }
        public double ReinforcementThickness { get; set; }
        public double ReinforcementWidth { get; set; }
    }

    // 支护信息类
    public class ExtendedSupportingInfo : MyTool.sub_启明星信息导入.SupportingInfo
    {
        public string ConcreteGrade { get; set; }
        /// <summary>
        /// Section and steel sizes are ints, so they hold whole numbers only, unlike the double
        /// fields above.
        /// </summary>
        public int SectionHeight { get; set; }
        public int SectionWidth { get; set; }
        public int SteelDiameter { get; set; }
        public int SteelWallThickness { get; set; }
        public int Count { get; set; }
    }
}
