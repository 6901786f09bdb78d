// Stand-in for ELDENIA.DataStore.Engine, the data store the application keeps its documents in:
// data objects by ID and the drag-and-drop transfer format of data objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ELDENIA.DataStore.Engine
{
	/// <summary>Base of every stored object: an ID, an owner and a disposed flag.</summary>
	public abstract class DataStoreObject
	{
		public string ID { get; set; } = Guid.NewGuid().ToString();
		public string OwnerID { get; set; }
		public bool IsDisposed { get; internal set; }
	}

	/// <summary>The open document: its data objects by ID.</summary>
	public class DocumentRoot
	{
		private readonly Dictionary<string, DataStoreObject> m_objects = new Dictionary<string, DataStoreObject>(StringComparer.OrdinalIgnoreCase);

		public T Add<T>(T obj) where T : DataStoreObject
		{
			m_objects[obj.ID] = obj;
			obj.IsDisposed = false;
			return obj;
		}

		public void Remove(DataStoreObject obj)
		{
			m_objects.Remove(obj.ID);
			obj.IsDisposed = true;
		}

		public object GetObjectByID(string id)
		{
			DataStoreObject obj;
			return id != null && m_objects.TryGetValue(id, out obj) ? obj : null;
		}

		public IEnumerable<T> ObjectsOfType<T>() { return m_objects.Values.OfType<T>(); }
	}

	/// <summary>One dragged data object: its class and ID.</summary>
	public class DataItem
	{
		public DataItem(string fullClassName, string dataID) { FullClassName = fullClassName; DataID = dataID; }
		public string FullClassName { get; private set; }
		public string DataID { get; private set; }
	}

	/// <summary>Puts data items into a clipboard/drag data object as text lines "class|ID" and reads them back.</summary>
	public static class DtoHelper
	{
		public const string FormatName = "DataStore:DataItems:1.0";

		public static DataObject ToDataObject(params DataStoreObject[] objects)
		{
			string text = string.Join("\n", objects.Select(o => o.GetType().FullName + "|" + o.ID));
			DataObject data = new DataObject();
			data.SetData(FormatName, text);
			return data;
		}

		public static DataItem[] DataItemsFromDataObject(IDataObject data)
		{
			string text = data == null ? null : data.GetData(FormatName) as string;
			if (string.IsNullOrEmpty(text))
				return null;
			return text.Split('\n').Select(l => l.Split('|')).Where(p => p.Length == 2).Select(p => new DataItem(p[0], p[1])).ToArray();
		}
	}
}
