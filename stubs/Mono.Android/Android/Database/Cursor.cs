// Stand-in for Android.Database.ICursor: rows of columns answered by a content provider.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int GetColumnIndex(string columnName);
        bool MoveToFirst();
        bool MoveToNext();
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>A cursor over rows held in memory (Android's MatrixCursor).</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();
        private int _position = -1;

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public int Count => _rows.Count;

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public bool MoveToFirst() => MoveTo(0);

        public bool MoveToNext() => MoveTo(_position + 1);

        private bool MoveTo(int position)
        {
            _position = Math.Min(position, _rows.Count);
            return _position < _rows.Count;
        }

        public string GetString(int columnIndex)
        {
            // This throws InvalidOperationException that only names
            // CursorIndexOutOfBoundsException in its message, whereas Android throws
            // CursorIndexOutOfBoundsException itself.
            if (_position < 0 || _position >= _rows.Count) throw new InvalidOperationException("CursorIndexOutOfBoundsException: Index " + _position + " requested, with a size of " + _rows.Count);
            return _rows[_position][columnIndex]?.ToString();
        }

        public void Close()
        {
        }
    }
}
