/*
 * Maps each DataTable row to a new T by reflection. Each writable public property whose name
 * matches a column receives that column's value after Convert.ChangeType, so a 64-bit integer 3
 * becomes int 3 for an int property.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MyTool.Utils
{
    /// <summary>
    /// 把数据库查询结果按列名填入同名属性（剖面编辑窗口的 SlopeInfo、SoilLayer、GzzJbzData 等）
    /// </summary>
    public static class ProfileRows
    {
        public static List<T> ToList<T>(DataTable table) where T : new()
        {
            var list = new List<T>();
            // Conversion errors propagate out of ToList. The windows in this code call it inside
            // ProfileDialogs.Try.
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                foreach (var property in typeof(T).GetProperties())
                {
                    // 没有的列和空值保持属性默认值
                    if (property.CanWrite && table.Columns.Contains(property.Name) && row[property.Name] != DBNull.Value)
                        property.SetValue(item, Convert.ChangeType(row[property.Name], property.PropertyType));
                }
                list.Add(item);
            }
            return list;
        }
    }
}
