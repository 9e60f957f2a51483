/*
 * Settable data holder for one component: id, name, type, index, and a creation time and file path
 * kept as strings.
 */
namespace MyTool.sub_DrawQlWlInfo
{
    public class MilevelComponentInfo
    {
        public int ComponentId { get; set; }
        public string ComponentName { get; set; }
        public string ComponentType { get; set; }
        public int ComponentIndex { get; set; }
        public string CreatedTime { get; set; }
        public string FilePath { get; set; }
    }
}
