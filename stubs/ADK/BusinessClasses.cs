// Stand-in for ELDENIA.ADK.UI.BusinessClasses, the application framework's business-object layer:
// a business object wraps one data object of the open document.
using ELDENIA.ADK.UI;
using ELDENIA.DataStore.Engine;

namespace ELDENIA.ADK.UI.BusinessClasses
{
	public abstract class BCBase
	{
		public abstract string ID { get; }
		public abstract object UnderlyingData { get; }
	}

	public class BCObjectBase : BCBase
	{
		private readonly object m_data;

		public BCObjectBase(object data) { m_data = data; }

		public object Data { get { return m_data; } }
		public override object UnderlyingData { get { return m_data; } }
		public override string ID { get { return ((DataStoreObject)m_data).ID; } }
	}

	/// <summary>The business object of the document itself: it finds the document's data objects.</summary>
	public class BCDocumentRoot : BCObjectBase
	{
		public BCDocumentRoot(object data) : base(data) { }

		public object GetObjectByID(string id)
		{
			return CServiceManager.Instance.DocumentRoot.GetObjectByID(id);
		}
	}
}
