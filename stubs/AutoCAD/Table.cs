// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): the drawing table,
// a grid of cells holding text or a block, with the old per-cell methods the code calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps the table as lists of cells, row heights and column widths. Rows added through NumRows
    /// take the last row's height, or 10 when there is none. Columns added through NumColumns take
    /// the last width, or 60 when there is none, and their cells are made on first access.
    /// </summary>
    public enum CellAlignment
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9
    }

    /// <summary>A rectangular range of cells of a table.</summary>
    public class CellRange
    {
        internal CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        { ParentTable = table; TopRow = topRow; LeftColumn = leftColumn; BottomRow = bottomRow; RightColumn = rightColumn; }

        public Table ParentTable { get; }
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }

        public Cell this[int row, int column] => ParentTable.CellAt(row, column);
    }

    /// <summary>One cell: text or a block, with its height and alignment.</summary>
    public class Cell : CellRange
    {
        internal Cell(Table table, int row, int column) : base(table, row, column, row, column) { }
        public string TextString { get; set; } = "";
        public double? TextHeight { get; set; }
        public CellAlignment? Alignment { get; set; }
        public ObjectId BlockTableRecordId { get; internal set; }
        public double BlockScale { get; internal set; } = 1;
        public double BlockRotation { get; internal set; }
        public bool AutoFit { get; internal set; }
    }

    /// <summary>Table entity: Position is its top-left corner; rows run downwards.</summary>
    public class Table : BlockReference
    {
        private List<List<Cell>> cells = new List<List<Cell>>();
        private List<double> rowHeights = new List<double>();
        private List<double> columnWidths = new List<double>();

        public Table() : base(Point3d.Origin, ObjectId.Null) { Cells = new CellRange(this, 0, 0, -1, -1); }

        public ObjectId TableStyle { get; set; }
        public CellRange Cells { get; private set; }

        public int NumRows
        {
            get => cells.Count;
            set
            {
                while (cells.Count < value) { cells.Add(Enumerable.Range(0, NumColumns).Select(c => new Cell(this, 0, c)).ToList()); rowHeights.Add(rowHeights.LastOrDefault() is double h && h > 0 ? h : 10); }
                while (cells.Count > value) { cells.RemoveAt(cells.Count - 1); rowHeights.RemoveAt(rowHeights.Count - 1); }
            }
        }

        public int NumColumns
        {
            get => columnWidths.Count;
            set
            {
                while (columnWidths.Count < value) { foreach (var r in cells) r.Add(null); columnWidths.Add(columnWidths.LastOrDefault() is double w && w > 0 ? w : 60); }
                while (columnWidths.Count > value) { foreach (var r in cells) r.RemoveAt(r.Count - 1); columnWidths.RemoveAt(columnWidths.Count - 1); }
            }
        }

        internal Cell CellAt(int row, int column)
        {
            if (row < 0 || row >= NumRows || column < 0 || column >= NumColumns) throw new Runtime.Exception("eInvalidIndex");
            return cells[row][column] ?? (cells[row][column] = new Cell(this, row, column));
        }

        public double Height => rowHeights.Sum();
        public double Width => columnWidths.Sum();
        public double ColumnWidth(int column) => columnWidths[column];

        public void SetRowHeight(double height) { for (int i = 0; i < rowHeights.Count; i++) rowHeights[i] = height; }
        public void SetColumnWidth(double width) { for (int i = 0; i < columnWidths.Count; i++) columnWidths[i] = width; }
        public void SetColumnWidth(int column, double width) => columnWidths[column] = width;

        public void DeleteRows(int row, int count)
        {
            cells.RemoveRange(row, count);
            rowHeights.RemoveRange(row, count);
        }

        public void SetBlockTableRecordId(int row, int column, ObjectId blockId, bool autoFit)
        {
            var c = CellAt(row, column);
            c.BlockTableRecordId = blockId;
            c.AutoFit = autoFit;
        }

        public void SetBlockScale(int row, int column, double scale) => CellAt(row, column).BlockScale = scale;
        public void SetBlockRotation(int row, int column, double rotation) => CellAt(row, column).BlockRotation = rotation;

        public override object Clone()
        {
            var copy = (Table)base.Clone();
            copy.cells = cells.Select(r => r.ToList()).ToList();
            copy.rowHeights = rowHeights.ToList();
            copy.columnWidths = columnWidths.ToList();
            copy.Cells = new CellRange(copy, 0, 0, -1, -1);
            return copy;
        }

        /// <summary>
        /// Extents here are only the box from Position across Width and down Height. They take no
        /// account of rotation or scale, unlike AutoCAD, which measures the table as drawn.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() =>
            new[] { Position, Position + new Vector3d(Width, -Height, 0) };
    }
}
