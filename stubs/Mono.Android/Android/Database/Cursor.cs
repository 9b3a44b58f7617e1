// Stand-in for Android.Database.ICursor: rows of string columns answered by a content provider.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int Position { get; }
        string[] GetColumnNames();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    /// <summary>A cursor over rows held in memory (Android's MatrixCursor).</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public int Count => _rows.Count;

        public int Position { get; private set; } = -1;

        public string[] GetColumnNames() => _columns;

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = GetColumnIndex(columnName);
            if (index < 0) throw new ArgumentException("column '" + columnName + "' does not exist");
            return index;
        }

        public bool MoveToPosition(int position)
        {
            Position = Math.Max(-1, Math.Min(position, _rows.Count));
            return Position >= 0 && Position < _rows.Count;
        }

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToNext() => MoveToPosition(Position + 1);

        private object Value(int columnIndex)
        {
            if (Position < 0 || Position >= _rows.Count) throw new InvalidOperationException("CursorIndexOutOfBoundsException: Index " + Position + " requested, with a size of " + _rows.Count);
            return _rows[Position][columnIndex];
        }

        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();

        public int GetInt(int columnIndex) => Convert.ToInt32(Value(columnIndex) ?? 0);

        public long GetLong(int columnIndex) => Convert.ToInt64(Value(columnIndex) ?? 0);

        public void Close()
        {
        }
    }
}
