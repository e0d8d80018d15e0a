using System.Xml;

/// <summary>
/// Defines a civ's age in the world for progression of their cards and abilities. Predominantly
/// used for loading the data from the client xml.
/// </summary>
public class FCivAge
{
	/// <summary>
	/// Construct a new civ age.
	/// </summary>
	/// <param name="id">Age ID number.</param>
	public FCivAge(int id)
	{
		// Given the position in the civ's age list at load time, so IDs follow XML order among
		// ages that loaded.
		ID = id;
	}
	
	// accessors
	//////////////////

	/// <summary>
    /// Numerical ID for the age.
    /// </summary>
	public int ID
	{
		get;
		set;
	}

	/// <summary>
    /// Key for the age in the loc system.
    /// </summary>
	public string Name
	{
		get;
		set;
	}

	/// <summary>
	/// Visual (localized) display for this age.
	/// </summary>
	public string VisibleName
	{
		get;
		set;
	}

	/// <summary>
    /// Visual display for this age. (icon)
    /// </summary>
	public FVisualDefinition VisualDefinition
	{
		get;
		set;
	}
	
	/// <summary>
	/// Method to set up a civ age from an xml element.
	/// </summary>
	/// <param name="root">The xml element from which we are retrieving data.</param>
	/// <param name="civ">The civ class to which the age belongs.</param>
	/// <returns>Whether the loading method was successful.</returns>
	public bool LoadXml(XmlElement root, FCiv civ)
	{
		// Needs the civ to build the localisation key, so ages cannot load without one.
		if(civ == null)
			return false;
		
		Name = root.GetAttrib("Name", string.Empty);
		// An age without a name is rejected, and the civ drops it without using up its ID.
		if(!FUtil.Valid(Name))
			return false;
		
		// Key is built from the civ name and age ID, e.g. civ "X" age 2 gives "Civ.X.Age2".
		VisibleName = FLoc.GetString("Civ."+civ.Name+".Age"+this.ID);
		
		foreach(XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement child = node as XmlElement;
			// If several Visual elements are present, the last one wins.
			if(node.Name == "Visual")
				VisualDefinition = FVisualDefinition.CreateFromXmlNode(child);
		}
		
		return true;
	}
}
