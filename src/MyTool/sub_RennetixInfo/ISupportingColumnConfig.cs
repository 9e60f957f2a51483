/*
 * Read-only contract for one column: header text, binding path, width.
 */
namespace MyTool.sub_RennetixInfo
{
    // 支撑类型列配置接口
    public interface ISupportingColumnConfig
    {
        string ColumnHeader { get; }
        string BindingPath { get; }
        double ColumnWidth { get; }
    }
}
