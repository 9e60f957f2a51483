/*
 * The MYTOOL command builds the palette set once and keeps it in a static field. Later calls only
 * make it visible again.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace MyTool
{
    /// <summary>
    /// 插件入口：AutoCAD 命令 MYTOOL 打开工具面板
    /// </summary>
    public class MyToolCommands
    {
        private static PaletteSet paletteSet;

        [CommandMethod("MYTOOL")]
        public void ShowPalette()
        {
            if (paletteSet == null)
            {
                HandyControlInitializer.Initialize();
                paletteSet = new PaletteSet("MyTool");
                paletteSet.AddVisual("工具", new UserControl1());
            }
            paletteSet.Visible = true;
        }
    }
}
