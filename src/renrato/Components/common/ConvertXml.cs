using System;
using System.Data;
using System.Globalization;
using System.Xml;

namespace renrato.Components.common
{
	/// <summary>
	/// Tables in the ADO persisted-recordset XML that the screens' scripts read and send: root
	/// "xml", "rs:data", and one "z:row" a row whose non-null columns are its attributes.
	/// </summary>
	public sealed class ConvertXml
	{
		public const string NsS = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
		public const string NsDt = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
		public const string NsRs = "urn:schemas-microsoft-com:rowset";
		public const string NsZ = "#RowsetSchema";

		/// <summary>The empty document, to which a caller appends its rs:data.</summary>
		public const string initData = "<xml xmlns:s=\"" + NsS + "\" xmlns:dt=\"" + NsDt + "\" xmlns:rs=\"" + NsRs + "\" xmlns:z=\"" + NsZ + "\"></xml>";

		private ConvertXml() {}

		public static XmlNamespaceManager getNamespaceManager_rsz(XmlNameTable nameTable)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nameTable);
			nsmgr.AddNamespace("s", NsS);
			nsmgr.AddNamespace("dt", NsDt);
			nsmgr.AddNamespace("rs", NsRs);
			nsmgr.AddNamespace("z", NsZ);
			return nsmgr;
		}

		/// <summary>The first table of the data set as a recordset document.</summary>
		public static XmlDocument NodesToAttributes(DataSet ds)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(initData);
			XmlElement data = doc.CreateElement("rs", "data", NsRs);
			doc.DocumentElement.AppendChild(data);
			if (ds.Tables.Count > 0)
			{
				foreach (DataRow row in ds.Tables[0].Rows) data.AppendChild(Row(doc, row));
			}
			return doc;
		}

		public static string NodesToAttributes2(DataSet ds)
		{
			return NodesToAttributes(ds).InnerXml;
		}

		public static string ConvertXmlString(DataSet ds)
		{
			return NodesToAttributes(ds).InnerXml;
		}

		/// <summary>The master's rows, with every detail row nested in the first master row.</summary>
		public static XmlDocument AddChildNodes(DataSet master, DataSet detail)
		{
			XmlDocument doc = NodesToAttributes(master);
			XmlNamespaceManager nsmgr = getNamespaceManager_rsz(doc.NameTable);
			XmlNode parent = doc.SelectSingleNode("//rs:data/z:row", nsmgr);
			if (parent != null && detail.Tables.Count > 0)
			{
				foreach (DataRow row in detail.Tables[0].Rows) parent.AppendChild(Row(doc, row));
			}
			return doc;
		}

		private static XmlElement Row(XmlDocument doc, DataRow row)
		{
			XmlElement el = doc.CreateElement("z", "row", NsZ);
			foreach (DataColumn col in row.Table.Columns)
			{
				object v = row[col];
				if (v == DBNull.Value) continue;
				el.SetAttribute(col.ColumnName, Text(v));
			}
			return el;
		}

		private static string Text(object v)
		{
			if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
			if (v is Guid) return ((Guid)v).ToString("B").ToUpperInvariant();
			if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
			if (v is IFormattable) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
			return v.ToString();
		}
	}
}
