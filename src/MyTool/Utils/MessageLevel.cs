/*
 * Severity levels for messages; RichTextBoxHelper picks a display style per level.
 */
namespace MyTool.Utils
{
    /// <summary>
    /// 消息级别（RichTextBoxHelper 按级别选择样式）
    /// </summary>
    public enum MessageLevel
    {
        Info,
        Success,
        Warning,
        Error,
        Loading
    }
}
