/*
 * Sends a request to draw a section or a plan detail for the profile selected in ProfileListView
 * to the handler for that profile's wall type. Both click handlers read ProfileName and WallType
 * from the selected item by reflection. They stop with a message if nothing is selected or the
 * name is missing, then compare WallType with six exact strings, and each section handler and plan
 * handler for a wall type use the same editor type. Each handler copies ProfileId, ProfileIndex,
 * FoundationDepth and GroundElevation into that editor's ProfileInfo and tags it with DrawingType
 * "Section" or "Plan". It then passes the info in with SetProfileInfo, opens the editor with
 * ShowDialog, and calls its Perform method only when the dialog returns true. Every editor gets
 * this control's databaseManager and currentProjectId, and every handler shows its own exceptions
 * in a message box.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Runtime.Serialization.Json;
using Autodesk.AutoCAD.ApplicationServices;
using AcadDocument = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace MyTool
{
    /// <summary>
    /// 工程图绘制 - 剖面与平面大样绘制功能
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// 平面大样绘制菜单项点击事件处理
        /// </summary>
        private void DrawPlanMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // This catch only sees exceptions thrown while reading the selection or choosing a
            // branch. Each called handler has its own try block, so a failure inside a handler,
            // including its drawing call, is reported there and never reaches the catch below.
            try
            {
                // 验证是否选择了剖面
                if (ProfileListView.SelectedItem == null)
                {
                    // A null SelectedItem means nothing is selected. The method returns before any
                    // reflection, so selectedProfile is never used while null.
                    System.Windows.MessageBox.Show("请先选择一个剖面！", "提示", 
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }

                // 获取选中的剖面数据
                object selectedProfile = ProfileListView.SelectedItem;
                // The item is read by reflection, so any item type with a public instance property
                // named exactly ProfileName works, and the name match is case-sensitive. If the
                // property is absent, GetProperty returns null and the ?. chain yields a null name
                // instead of throwing.
                string profileName = selectedProfile.GetType().GetProperty("ProfileName")?.GetValue(selectedProfile)?.ToString();
                // A missing WallType property or a null value leaves wallType null, which matches
                // no branch below and ends in the final informational message. The comparisons are
                // exact and ordinal, so a value such as "钢板桩 " with a trailing space also falls
                // through to that message.
                string wallType = selectedProfile.GetType().GetProperty("WallType")?.GetValue(selectedProfile)?.ToString();

                // Both null and empty names stop here. For example, an item whose ProfileName is
                // "" shows the error and draws nothing. WallType is not checked at this point, so
                // an empty wall type still reaches the branches.
                if (string.IsNullOrEmpty(profileName))
                {
                    System.Windows.MessageBox.Show("无法获取剖面信息！", "错误", 
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // 根据围护类型处理平面大样绘制
                if (wallType == "灌注桩")
                {
                    // 处理灌注桩平面大样绘制逻辑
                    HandleGzzPlanProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "型钢水泥土搅拌墙")
                {
                    // 处理型钢水泥土搅拌墙平面大样绘制逻辑
                    HandleSmwPlanProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "钢板桩")
                {
                    // 处理钢板桩平面大样绘制逻辑
                    HandleLszPlanProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "HUW工法")
                {
                    // 处理HUW工法平面大样绘制逻辑
                    HandleRennetixPlanProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "PLC/P-C工法")
                {
                    // 处理PLC/P-C工法平面大样绘制逻辑
                    HandleQuabeTixPlanProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "重力式水泥土墙")
                {
                    // 处理重力式水泥土墙平面大样绘制逻辑
                    HandleGDPlanProfile(selectedProfile, profileName, wallType);
                }
                else
                {
                    // 其他围护类型的处理逻辑
                    System.Windows.MessageBox.Show($"已选择剖面：{profileName}\n围护类型：{wallType}\n请使用平面绘制标签页中的按钮进行绘制操作。", 
                        "绘制平面大样", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
            catch (System.Exception ex)
            {
                // Only ex.Message is shown and nothing is rethrown, so the click event completes
                // normally once the box is dismissed.
                System.Windows.MessageBox.Show($"操作时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 绘制剖面菜单项点击事件处理
        /// </summary>
        private void DrawSectionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Works step for step like DrawPlanMenuItem_Click. It differs only in which handler
            // each wall type is sent to and in the title and text of the fallback message for
            // unmatched wall types.
            try
            {
                // 验证是否选择了剖面
                if (ProfileListView.SelectedItem == null)
                {
                    // The return keeps the reflection calls below from running against a null
                    // selection.
                    System.Windows.MessageBox.Show("请先选择一个剖面！", "提示", 
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }

                // 获取选中的剖面数据
                object selectedProfile = ProfileListView.SelectedItem;
                // A missing ProfileName property or a null value gives a null string, which the
                // IsNullOrEmpty check below catches.
                string profileName = selectedProfile.GetType().GetProperty("ProfileName")?.GetValue(selectedProfile)?.ToString();
                // wallType goes unchanged into the handler and ends up in that handler's
                // ProfileInfo.WallType. Only the exact strings tested below choose a handler.
                string wallType = selectedProfile.GetType().GetProperty("WallType")?.GetValue(selectedProfile)?.ToString();

                if (string.IsNullOrEmpty(profileName))
                {
                    System.Windows.MessageBox.Show("无法获取剖面信息！", "错误", 
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // 根据围护类型处理剖面绘制
                if (wallType == "灌注桩")
                {
                    // 处理灌注桩剖面绘制逻辑
                    HandleGzzJbzProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "型钢水泥土搅拌墙")
                {
                    // 处理型钢水泥土搅拌墙剖面绘制逻辑
                    HandleJbzHxgProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "钢板桩")
                {
                    // 处理钢板桩剖面绘制逻辑
                    HandleLszProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "HUW工法")
                {
                    // 处理HUW工法剖面绘制逻辑
                    HandleRennetixProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "PLC/P-C工法")
                {
                    // 处理PLC/P-C工法剖面绘制逻辑
                    HandleQuabeTixProfile(selectedProfile, profileName, wallType);
                }
                else if (wallType == "重力式水泥土墙")
                {
                    // 处理重力式水泥土墙剖面绘制逻辑
                    HandleGDProfile(selectedProfile, profileName, wallType);
                }
                else
                {
                    // 其他围护类型的处理逻辑
                    System.Windows.MessageBox.Show($"已选择剖面：{profileName}\n围护类型：{wallType}\n请使用剖面绘制标签页中的按钮进行绘制操作。", 
                        "绘制剖面", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
            catch (System.Exception ex)
            {
                // Reached only by errors raised before a handler is entered, because each handler
                // catches its own.
                System.Windows.MessageBox.Show($"操作时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理灌注桩剖面相关逻辑
        /// </summary>
        private void HandleGzzJbzProfile(object selectedProfile, string profileName, string wallType)
        {
            // This catch covers the property reads, building the editor, the dialog and
            // PerformGzzJbzDrawing. A failure at any of those steps shows this handler's section
            // error text and leaves the click handler's catch unused.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // Convert.ToInt32 returns 0 for a null argument, so a missing ProfileId or
                // ProfileIndex property yields 0 rather than an exception. A non-numeric string
                // throws FormatException and a value outside the int range throws
                // OverflowException, and the catch below reports both. A double is rounded to the
                // nearest integer with ties to even, e.g. 2.5 becomes 2.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // A GroundElevation value that cannot be converted throws here, before any editor
                // is created, so no dialog opens.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_GzzJbzInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Section"
                };

                // 创建灌注桩信息编辑器实例并传递剖面信息
                var gzzJbzInfo = new sub_GzzJbzInfo.GzzJbzInfo(databaseManager, currentProjectId);
                // SetProfileInfo is called before ShowDialog, so the editor already holds the
                // profile, with DrawingType "Section", when it appears. The editor was built with
                // this control's databaseManager and currentProjectId.
                gzzJbzInfo.SetProfileInfo(profileInfo);
                
                // 打开灌注桩信息编辑器
                bool? result = gzzJbzInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Runs only when ShowDialog returns true. A false or null result skips drawing
                    // without a message. The same editor instance is passed so the drawing step
                    // works from the object the dialog was shown for.
                    PerformGzzJbzDrawing(gzzJbzInfo);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show($"处理灌注桩剖面时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理灌注桩平面大样相关逻辑
        /// </summary>
        private void HandleGzzPlanProfile(object selectedProfile, string profileName, string wallType)
        {
            // Follows the same steps as HandleGzzJbzProfile with the same sub_GzzJbzInfo editor
            // type. Only DrawingType "Plan", the drawing method called and the error text differ.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // Same conversion rules as the section handler: null becomes 0, and text that
                // cannot be converted or is out of range throws into the catch below.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // Missing FoundationDepth or GroundElevation values become 0.0 here, not an error.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_GzzJbzInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Plan"
                };

                // 创建灌注桩信息编辑器实例并传递剖面信息
                var gzzJbzInfo = new sub_GzzJbzInfo.GzzJbzInfo(databaseManager, currentProjectId);
                // The editor gets a ProfileInfo tagged "Plan", so one editor type serves both this
                // handler and HandleGzzJbzProfile. DrawingType is the only field that tells the
                // two apart.
                gzzJbzInfo.SetProfileInfo(profileInfo);
                
                // 打开灌注桩信息编辑器
                bool? result = gzzJbzInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // PerformGzzPlanDrawing is called instead of PerformGzzJbzDrawing, and only
                    // after a true dialog result.
                    PerformGzzPlanDrawing(gzzJbzInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Reports every failure from the reads through PerformGzzPlanDrawing under this
                // handler's plan-detail error text.
                System.Windows.MessageBox.Show($"处理灌注桩平面大样时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理型钢水泥土搅拌墙剖面相关逻辑
        /// </summary>
        private void HandleJbzHxgProfile(object selectedProfile, string profileName, string wallType)
        {
            // Uses the sub_JbzHxgInfo editor, the same type that HandleSmwPlanProfile uses. The
            // ProfileInfo type is the one declared in sub_JbzHxgInfo, not the one used by the
            // other editors.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // A null ProfileIndex becomes 0, and a number too large for int throws
                // OverflowException, which the catch below shows.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_JbzHxgInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Section"
                };

                // 创建型钢水泥土搅拌墙信息编辑器实例并传递剖面信息
                var jbzHxgInfo = new sub_JbzHxgInfo.JbzHxgInfo(databaseManager, currentProjectId);
                // The profile has to be set before ShowDialog for the editor to see it when it
                // opens. Here DrawingType is "Section".
                jbzHxgInfo.SetProfileInfo(profileInfo);
                
                // 打开型钢水泥土搅拌墙信息编辑器
                bool? result = jbzHxgInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Drawing happens only on a true dialog result and uses the values held by
                    // jbzHxgInfo after the dialog closes.
                    PerformJbzHxgDrawing(jbzHxgInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Failures in PerformJbzHxgDrawing are also shown here, because the call sits
                // inside this try block.
                System.Windows.MessageBox.Show($"处理型钢水泥土搅拌墙剖面时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理型钢水泥土搅拌墙(平面)相关逻辑
        /// </summary>
        private void HandleSmwPlanProfile(object selectedProfile, string profileName, string wallType)
        {
            // The plan counterpart of HandleJbzHxgProfile. It has the same editor type and
            // conversions but tags the profile "Plan" and draws with PerformSmwPlanDrawing.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // A missing ProfileIndex gives 0, the same value a profile with index 0 would
                // give.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // For example, a GroundElevation of "3.2" becomes 3.2, and a missing one becomes
                // 0.0.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_JbzHxgInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Plan"
                };

                // 创建型钢水泥土搅拌墙平面绘制信息编辑器实例并传递剖面信息
                var jbzHxgInfo = new sub_JbzHxgInfo.JbzHxgInfo(databaseManager, currentProjectId);
                // The editor instance is built fresh on each call, so no values carry over from an
                // earlier dialog through this handler.
                jbzHxgInfo.SetProfileInfo(profileInfo);
                
                // 打开型钢水泥土搅拌墙平面绘制信息编辑器
                bool? result = jbzHxgInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Runs only when the dialog result is exactly true.
                    PerformSmwPlanDrawing(jbzHxgInfo);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show($"处理型钢水泥土搅拌墙平面大样时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理钢板桩平面大样相关逻辑
        /// </summary>
        private void HandleLszPlanProfile(object selectedProfile, string profileName, string wallType)
        {
            // The plan counterpart of HandleLszProfile. Both build a sub_LszInfo.ProfileInfo and
            // the same LszInfo editor; this one tags "Plan" and draws with PerformLszPlanDrawing.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // Convert.ToInt32 turns null into 0, and a non-integral double is rounded, e.g.
                // 3.7 becomes 4.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // A value that cannot be converted throws before the editor is created, and the
                // catch below reports it.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_LszInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Plan"
                };

                // 创建钢板桩平面绘制信息编辑器实例并传递剖面信息
                var lszInfo = new sub_LszInfo.LszInfo(databaseManager, currentProjectId);
                // wallType passed into the ProfileInfo is the exact string that selected this
                // handler.
                lszInfo.SetProfileInfo(profileInfo);
                
                // 打开钢板桩平面绘制信息编辑器
                bool? result = lszInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // A dialog closed with false or null draws nothing and shows no message.
                    PerformLszPlanDrawing(lszInfo);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show($"处理钢板桩平面大样时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理HUW工法平面大样相关逻辑
        /// </summary>
        private void HandleRennetixPlanProfile(object selectedProfile, string profileName, string wallType)
        {
            // Reached for the wall type "HUW工法". It uses the sub_RennetixInfo editor, the same
            // type as HandleRennetixProfile.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // Same null-to-0 and throw-on-bad-text rules as the other handlers.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // Missing values become 0.0.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_RennetixInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Plan"
                };

                // 创建HUW工法平面绘制信息编辑器实例并传递剖面信息
                var rennetixInfo = new sub_RennetixInfo.RennetixInfo(databaseManager, currentProjectId);
                // DrawingType "Plan" is the only difference from the RENNETIX section handler.
                rennetixInfo.SetProfileInfo(profileInfo);
                
                // 打开HUW工法平面绘制信息编辑器
                bool? result = rennetixInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Compared with HandleRennetixProfile, this handler calls
                    // PerformRennetixPlanDrawing instead of PerformRennetixDrawing, besides
                    // setting DrawingType "Plan" and using its own error text.
                    PerformRennetixPlanDrawing(rennetixInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Covers everything from the property reads through PerformRennetixPlanDrawing.
                System.Windows.MessageBox.Show($"处理HUW工法平面大样时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理PLC/P-C工法平面大样相关逻辑
        /// </summary>
        private void HandleQuabeTixPlanProfile(object selectedProfile, string profileName, string wallType)
        {
            // Reached for the wall type "PLC/P-C工法". It shares the sub_QuabeTixInfo editor type
            // with HandleQuabeTixProfile and differs in DrawingType "Plan", the drawing method and
            // the error text.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // A null ProfileIndex gives 0, and text such as "A1" throws FormatException into
                // the catch.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // Both doubles fall back to 0.0 when their properties are missing or null.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_QuabeTixInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Plan"
                };

                // 创建PLC/P-C工法平面绘制信息编辑器实例并传递剖面信息
                var quabetixInfo = new sub_QuabeTixInfo.QuabeTixInfo(databaseManager, currentProjectId);
                // SetProfileInfo precedes ShowDialog so the editor opens already holding the
                // "Plan" profile.
                quabetixInfo.SetProfileInfo(profileInfo);
                
                // 打开PLC/P-C工法平面绘制信息编辑器
                bool? result = quabetixInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // PerformQuabeTixPlanDrawing runs only after a true result and receives the
                    // same editor instance that was shown.
                    PerformQuabeTixPlanDrawing(quabetixInfo);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show($"处理PLC/P-C工法平面大样时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理重力式水泥土墙平面大样相关逻辑
        /// </summary>
        private void HandleGDPlanProfile(object selectedProfile, string profileName, string wallType)
        {
            // Differs from the handlers for the other wall types in two ways. It checks
            // FoundationDepth and GroundElevation for null explicitly before converting, and it
            // builds MyTool.ProfileInfo instead of a ProfileInfo from the editor's own namespace.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // ProfileId and ProfileIndex are still converted directly, so null gives 0 and
                // text that cannot be converted throws.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                
                // 获取基坑深度和地面高程，可能为null
                object foundationDepthObj = selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile);
                // The raw objects are kept so that null can be tested before any conversion is
                // tried.
                object groundElevationObj = selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile);
                
                // Null gives 0.0 without calling Convert. A non-null value is converted, so 8.5
                // stays 8.5 while a non-numeric string still throws into the catch below.
                double foundationDepth = foundationDepthObj != null ? Convert.ToDouble(foundationDepthObj) : 0.0;
                double groundElevation = groundElevationObj != null ? Convert.ToDouble(groundElevationObj) : 0.0;

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new MyTool.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Plan"
                };

                // 创建重力式水泥土墙平面绘制信息编辑器实例并传递剖面信息
                var gdInfo = new sub_GravityDamInfo.GravityDamInfo(databaseManager, currentProjectId);
                // The GravityDamInfo editor takes MyTool.ProfileInfo, and only this handler and
                // HandleGDProfile build that type.
                gdInfo.SetProfileInfo(profileInfo);
                
                // 打开重力式水泥土墙平面绘制信息编辑器
                bool? result = gdInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // PerformGDPlanDrawing runs only when ShowDialog returns true.
                    PerformGDPlanDrawing(gdInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Reports failures from any step of this handler, including the null-guarded
                // conversions when a value is present but cannot be converted.
                System.Windows.MessageBox.Show($"处理重力式水泥土墙平面大样时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理钢板桩剖面相关逻辑
        /// </summary>
        private void HandleLszProfile(object selectedProfile, string profileName, string wallType)
        {
            // Section counterpart of HandleLszPlanProfile. It uses the same LszInfo editor, tags
            // "Section" and draws with PerformLszDrawing.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // ProfileIndex follows the usual rule: null gives 0, and a value that is not
                // numeric or does not fit in an int throws.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // A missing GroundElevation gives 0.0, and unconvertible text throws before the
                // editor is built.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_LszInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Section"
                };

                // 创建钢板桩信息编辑器实例并传递剖面信息
                var lszInfo = new sub_LszInfo.LszInfo(databaseManager, currentProjectId);
                // The editor is given the profile before it is shown, with the wall type string
                // that selected this handler.
                lszInfo.SetProfileInfo(profileInfo);
                
                // 打开钢板桩信息编辑器
                bool? result = lszInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Drawing runs only on a true result, using the LszInfo instance that was
                    // shown.
                    PerformLszDrawing(lszInfo);
                }
            }
            catch (System.Exception ex)
            {
                // A failure in PerformLszDrawing is reported here with this handler's section
                // error text.
                System.Windows.MessageBox.Show($"处理钢板桩剖面时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理HUW工法剖面相关逻辑
        /// </summary>
        private void HandleRennetixProfile(object selectedProfile, string profileName, string wallType)
        {
            // Reached for "HUW工法" from the section menu. It builds the same RennetixInfo editor as
            // the plan handler but ends in PerformRennetixDrawing.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // Null gives 0, and a large value such as 3000000000 throws OverflowException into
                // the catch below.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // Both values become 0.0 when their properties are missing or null.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_RennetixInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Section"
                };

                // 创建HUW工法信息编辑器实例并传递剖面信息
                var rennetixInfo = new sub_RennetixInfo.RennetixInfo(databaseManager, currentProjectId);
                // Same RENNETIX editor as the plan-detail handler; DrawingType "Section" marks the
                // mode.
                rennetixInfo.SetProfileInfo(profileInfo);
                
                // 打开HUW工法信息编辑器
                bool? result = rennetixInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Runs only when ShowDialog returns exactly true.
                    PerformRennetixDrawing(rennetixInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Covers the reads, the dialog and PerformRennetixDrawing.
                System.Windows.MessageBox.Show($"处理HUW工法剖面时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理PLC/P-C工法剖面相关逻辑
        /// </summary>
        private void HandleQuabeTixProfile(object selectedProfile, string profileName, string wallType)
        {
            // Reached for "PLC/P-C工法" from the section menu. It uses the same QuabeTixInfo editor
            // as HandleQuabeTixPlanProfile and draws with PerformQuabeTixDrawing.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // The same conversion rules apply as in every other handler here.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                double foundationDepth = Convert.ToDouble(selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile));
                // A missing GroundElevation gives 0.0.
                double groundElevation = Convert.ToDouble(selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile));

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new sub_QuabeTixInfo.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Section"
                };

                // 创建PLC/P-C工法信息编辑器实例并传递剖面信息
                var quabetixInfo = new sub_QuabeTixInfo.QuabeTixInfo(databaseManager, currentProjectId);
                // The profile is set before the dialog opens and is tagged "Section".
                quabetixInfo.SetProfileInfo(profileInfo);
                
                // 打开PLC/P-C工法信息编辑器
                bool? result = quabetixInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Called only after a true dialog result, with the editor instance that was
                    // shown.
                    PerformQuabeTixDrawing(quabetixInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from this handler, including one from PerformQuabeTixDrawing, ends
                // in this message box.
                System.Windows.MessageBox.Show($"处理PLC/P-C工法剖面时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 处理重力式水泥土墙剖面相关逻辑
        /// </summary>
        private void HandleGDProfile(object selectedProfile, string profileName, string wallType)
        {
            // Section counterpart of HandleGDPlanProfile. It uses the same explicit null checks
            // and MyTool.ProfileInfo, tags "Section" and draws with PerformGDDrawing.
            try
            {
                // 获取剖面的详细信息
                int profileId = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileId")?.GetValue(selectedProfile));
                // Only the two doubles are null-guarded; these integers still go straight through
                // Convert.ToInt32.
                int profileIndex = Convert.ToInt32(selectedProfile.GetType().GetProperty("ProfileIndex")?.GetValue(selectedProfile));
                
                // 获取基坑深度和地面高程，可能为null
                object foundationDepthObj = selectedProfile.GetType().GetProperty("FoundationDepth")?.GetValue(selectedProfile);
                // Holding the raw value lets null map to 0.0 below without Convert being called on
                // it.
                object groundElevationObj = selectedProfile.GetType().GetProperty("GroundElevation")?.GetValue(selectedProfile);
                
                // For example, a FoundationDepth of null gives 0.0 and a FoundationDepth of 12
                // gives 12.0.
                double foundationDepth = foundationDepthObj != null ? Convert.ToDouble(foundationDepthObj) : 0.0;
                // A non-null GroundElevation that cannot be converted throws here, and the catch
                // below reports it.
                double groundElevation = groundElevationObj != null ? Convert.ToDouble(groundElevationObj) : 0.0;

                // 创建ProfileInfo对象并设置剖面信息
                var profileInfo = new MyTool.ProfileInfo
                {
                    ProfileId = profileId,
                    ProfileIndex = profileIndex,
                    ProfileName = profileName,
                    WallType = wallType,
                    FoundationDepth = foundationDepth,
                    GroundElevation = groundElevation,
                    DrawingType = "Section"
                };

                // 创建重力式水泥土墙信息编辑器实例并传递剖面信息
                var gdInfo = new sub_GravityDamInfo.GravityDamInfo(databaseManager, currentProjectId);
                // SetProfileInfo precedes ShowDialog, so the editor opens holding the "Section"
                // profile.
                gdInfo.SetProfileInfo(profileInfo);
                
                // 打开重力式水泥土墙信息编辑器
                bool? result = gdInfo.ShowDialog();

                // 如果用户点击了确定，则进行绘制逻辑
                if (result == true)
                {
                    // Drawing is skipped when the dialog returns false or null.
                    PerformGDDrawing(gdInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Reports failures from every step of this handler under its section error text.
                System.Windows.MessageBox.Show($"处理重力式水泥土墙剖面时发生错误: {ex.Message}", "错误", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
