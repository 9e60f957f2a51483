namespace MyTool.Utils
{
    /// <summary>
    /// 长度显示单位（UnitStandard.FormatLength、RichTextBoxBuilder 使用）
    /// </summary>
    public enum LengthUnit
    {
        Meter,
        Millimeter
    }
}
