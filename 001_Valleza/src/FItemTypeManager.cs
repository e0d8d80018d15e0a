using System.Collections.Generic;
using System.Reflection;
using System.Xml;

/// <summary>
/// The item types and the abstract types they count as, read from the item types file.
/// </summary>
public class FItemTypeManager
{
	protected List<FItemType> mTypes = new List<FItemType> ();
	protected Dictionary<string, FItemType> mTypesByName = new Dictionary<string, FItemType> ();
	protected List<string> mAbstractTypes = new List<string> ();

	public FAbstractTypeIDCollection AbstractTypeIDs { get; protected set; }

	public List<FItemType> Types {
		get { return mTypes; }
	}

	public FItemTypeManager ()
	{
		AbstractTypeIDs = new FAbstractTypeIDCollection ();
	}

	public static FItemTypeManager CreateFromXmlFile (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		FItemTypeManager manager = new FItemTypeManager ();
		manager.LoadXml (root);
		return manager;
	}

	public bool LoadXml (XmlElement root)
	{
		foreach (XmlElement element in root.SelectNodes ("ItemType")) {
			FItemType type = new FItemType ();
			if (type.LoadXml (element, this) && !mTypesByName.ContainsKey (type.Name)) {
				type.ID = mTypes.Count;
				mTypes.Add (type);
				mTypesByName.Add (type.Name, type);
			}
		}
		foreach (FItemType type in mTypes) {
			type.FinishLoad (this);
		}
		return true;
	}

	/// <summary>
	/// The ID of the abstract type, given on its first mention.
	/// </summary>
	public int GetAbstractTypeID (string name)
	{
		int id = mAbstractTypes.IndexOf (name);
		if (id < 0) {
			id = mAbstractTypes.Count;
			mAbstractTypes.Add (name);
			FieldInfo role = typeof (FAbstractTypeIDCollection).GetField (name);
			if (role != null) {
				role.SetValue (AbstractTypeIDs, id);
			}
		}
		return id;
	}

	public FItemType GetDefaultType (string name)
	{
		return mTypesByName.Get (name);
	}

	/// <summary>
	/// The item types that count as the abstract type, null when no type names it.
	/// </summary>
	public List<FItemType> GetItemTypesWithAbstractType (string abstractName)
	{
		int id = mAbstractTypes.IndexOf (abstractName);
		if (id < 0) {
			return null;
		}
		return mTypes.FindAll (t => t.IsType (id));
	}
}
