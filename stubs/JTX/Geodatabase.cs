// Stand-in for the geodatabase and system libraries: property sets, memory blob streams, in-memory tables.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
	public interface IPropertySet
	{
		void SetProperty(string Name, object Value);
		object GetProperty(string Name);
		int Count { get; }
	}

	public class PropertySetClass : IPropertySet
	{
		internal readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		public void SetProperty(string Name, object Value) { m_values[Name] = Value; }
		public object GetProperty(string Name) { object v; return m_values.TryGetValue(Name, out v) ? v : null; }
		public int Count { get { return m_values.Count; } }
	}

	public class PropertySet : PropertySetClass { }

	public interface IMemoryBlobStream
	{
		byte[] Bytes { get; set; }
	}

	public class MemoryBlobStreamClass : IMemoryBlobStream
	{
		public byte[] Bytes { get; set; }
	}
}

namespace ESRI.ArcGIS.Geodatabase
{
	public interface IWorkspace { }

	public interface IFeatureWorkspace
	{
		ITable OpenTable(string Name);
	}

	public interface IFields
	{
		int FieldCount { get; }
		int FindField(string Name);
	}

	public interface IQueryFilter
	{
		string WhereClause { get; set; }
	}

	public class QueryFilter : IQueryFilter
	{
		public string WhereClause { get; set; }
	}

	public interface IRowBuffer
	{
		IFields Fields { get; }
		object get_Value(int Index);
		void set_Value(int Index, object Value);
	}

	public interface IRow : IRowBuffer
	{
		void Store();
	}

	public interface ICursor
	{
		IRow NextRow();
		object InsertRow(IRowBuffer buffer);
		void Flush();
	}

	public interface ITable
	{
		IFields Fields { get; }
		ICursor Search(IQueryFilter QueryFilter, bool Recycling);
		ICursor Update(IQueryFilter QueryFilter, bool Recycling);
		ICursor Insert(bool useBuffering);
		IRowBuffer CreateRowBuffer();
	}

	/// <summary>A workspace holding named in-memory tables.</summary>
	public class GdbWorkspace : IWorkspace, IFeatureWorkspace
	{
		private readonly Dictionary<string, GdbTable> m_tables = new Dictionary<string, GdbTable>(StringComparer.OrdinalIgnoreCase);

		public GdbTable CreateTable(string sName, params string[] fieldNames)
		{
			GdbTable t = new GdbTable(fieldNames);
			m_tables[sName] = t;
			return t;
		}

		public ITable OpenTable(string Name)
		{
			GdbTable t;
			if (!m_tables.TryGetValue(Name, out t))
				throw new ArgumentException("Table not found: " + Name);
			return t;
		}
	}

	public class GdbFields : IFields
	{
		private readonly string[] m_names;
		public GdbFields(string[] names) { m_names = names; }
		public int FieldCount { get { return m_names.Length; } }
		public int FindField(string Name)
		{
			return Array.FindIndex(m_names, n => string.Equals(n, Name, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class GdbTable : ITable
	{
		internal readonly List<object[]> m_records = new List<object[]>();
		private readonly GdbFields m_fields;

		public GdbTable(string[] fieldNames) { m_fields = new GdbFields(fieldNames); }
		public IFields Fields { get { return m_fields; } }
		/// <summary>
		/// Recycling is ignored here: every NextRow gives a new GdbRow, whereas in ArcObjects a
		/// recycling cursor hands back the same row object each time.
		/// </summary>
		public ICursor Search(IQueryFilter QueryFilter, bool Recycling) { return new GdbCursor(this, Select(QueryFilter)); }
		public ICursor Update(IQueryFilter QueryFilter, bool Recycling) { return new GdbCursor(this, Select(QueryFilter)); }
		public ICursor Insert(bool useBuffering) { return new GdbCursor(this, new List<object[]>()) { m_bBuffering = useBuffering }; }
		public IRowBuffer CreateRowBuffer() { return new GdbRow(this, null); }

		/// <summary>Records matching a "FIELD=value" where clause; all records for an empty clause.</summary>
		private List<object[]> Select(IQueryFilter pFilter)
		{
			string sWhere = pFilter == null ? null : pFilter.WhereClause;
			if (string.IsNullOrWhiteSpace(sWhere))
				return new List<object[]>(m_records);
			// This stub handles only one "FIELD=value" equality and compares values as strings
			// after trimming quotes; ArcObjects passes the whole SQL where clause to the data
			// source.
			int iEq = sWhere.IndexOf('=');
			if (iEq < 0)
				throw new ArgumentException("Unsupported where clause: " + sWhere);
			int iField = m_fields.FindField(sWhere.Substring(0, iEq).Trim());
			if (iField < 0)
				throw new ArgumentException("Field not found in where clause: " + sWhere);
			string sValue = sWhere.Substring(iEq + 1).Trim().Trim('\'');
			return m_records.FindAll(r => Convert.ToString(r[iField]) == sValue);
		}
	}

	public class GdbCursor : ICursor
	{
		private readonly GdbTable m_table;
		private readonly List<object[]> m_rows;
		private int m_iNext;
		/// <summary>An insert cursor with buffering holds its rows until Flush writes them.</summary>
		internal bool m_bBuffering;
		private readonly List<object[]> m_pending = new List<object[]>();

		public GdbCursor(GdbTable table, List<object[]> rows) { m_table = table; m_rows = rows; }

		public IRow NextRow()
		{
			return m_iNext < m_rows.Count ? new GdbRow(m_table, m_rows[m_iNext++]) : null;
		}

		public object InsertRow(IRowBuffer buffer)
		{
			m_pending.Add((object[])((GdbRow)buffer).m_values.Clone());
			if (!m_bBuffering)
				Flush();
			// This stub returns a count of records rather than the ObjectID of the new row that
			// ArcObjects InsertRow returns.
			return m_table.m_records.Count + m_pending.Count;
		}

		public void Flush()
		{
			m_table.m_records.AddRange(m_pending);
			m_pending.Clear();
		}
	}

	/// <summary>A row (or row buffer): edits are kept apart until Store writes them to the table.</summary>
	public class GdbRow : IRow
	{
		private readonly GdbTable m_table;
		private readonly object[] m_record;
		internal readonly object[] m_values;

		public GdbRow(GdbTable table, object[] record)
		{
			m_table = table;
			m_record = record;
			m_values = record != null ? (object[])record.Clone() : new object[table.Fields.FieldCount];
		}

		public IFields Fields { get { return m_table.Fields; } }
		public object get_Value(int Index) { return m_values[Index]; }
		public void set_Value(int Index, object Value) { m_values[Index] = Value; }

		public void Store()
		{
			if (m_record != null)
				Array.Copy(m_values, m_record, m_values.Length);
			else
				m_table.m_records.Add((object[])m_values.Clone());
		}
	}
}
