using System.Collections.Generic;
using System.Reflection;
using System.Xml;

/// <summary>
/// The resource types read from the resources file, by ID (their order in the file) and by name,
/// and the shared stealing definitions that they name.
/// </summary>
public class FResourceManager
{
	protected List<FResourceType> mResourceTypes = new List<FResourceType> ();
	protected Dictionary<string, FResourceTypeStealing> mStealingDefinitions = new Dictionary<string, FResourceTypeStealing> ();

	public List<FResourceType> ResourceTypes {
		get { return mResourceTypes; }
	}

	/// <summary>
	/// The ID of each resource whose name is one of the collection's roles.
	/// </summary>
	public FResourceIDCollection ResourceIDs { get; protected set; }

	public FResourceManager ()
	{
		ResourceIDs = new FResourceIDCollection ();
	}

	public static FResourceManager CreateFromXmlFile (string filename)
	{
		FResourceManager manager = new FResourceManager ();
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		manager.LoadXml (root);
		return manager;
	}

	/// <summary>
	/// Stealing elements are read first, so a resource may name one that comes after it.
	/// </summary>
	public bool LoadXml (XmlElement root)
	{
		foreach (XmlElement element in root.SelectNodes ("Stealing")) {
			FResourceTypeStealing stealing = FResourceTypeStealing.LoadXml (element);
			if (FUtil.Valid (stealing.Name)) {
				mStealingDefinitions [stealing.Name] = stealing;
			}
		}
		foreach (XmlElement element in root.SelectNodes ("Resource")) {
			FResourceType type = new FResourceType ();
			if (!type.LoadXml (element, this)) {
				continue;
			}
			type.ID = mResourceTypes.Count;
			mResourceTypes.Add (type);
			FieldInfo role = typeof (FResourceIDCollection).GetField (type.Name);
			if (role != null) {
				role.SetValue (ResourceIDs, type.ID);
			}
		}
		return true;
	}

	public FResourceTypeStealing GetStealingDefinition (string name)
	{
		return mStealingDefinitions.Get (name);
	}

	public FResourceType GetType (int id)
	{
		if (id < 0 || id >= mResourceTypes.Count) {
			return null;
		}
		return mResourceTypes [id];
	}

	/// <summary>
	/// The resource's icon, or its small icon; empty for an unknown resource.
	/// </summary>
	public string GetResourceIcon (int id, bool mini)
	{
		FResourceType type = GetType (id);
		if (type == null) {
			return string.Empty;
		}
		return mini ? type.MiniIcon : type.Icon;
	}

	public FResourceType GetType (string name)
	{
		return mResourceTypes.Find (t => t.Name == name);
	}

	/// <summary>
	/// The ID of the named resource, -1 when there is none.
	/// </summary>
	public int GetID (string name)
	{
		FResourceType type = GetType (name);
		return type == null ? -1 : type.ID;
	}
}
