using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Class to manage all of the civs for the game.
/// </summary>
public class FCivManager
{
	
	protected List<FCiv> mCivs;
	protected Dictionary<string, FCiv> mCivDictionary;
	protected int mNextID;
	protected string mFilename;

	/// <summary>
	/// List of the civs. 
	/// </summary>
	public List<FCiv> Civs
	{
		get { return mCivs; }
	}

	/// <summary>
	/// Creates the the Civ Manager based on values from an xml file.
	/// </summary>
	/// <param name="filename">XML file used to initialize the civs.</param>
	public static FCivManager CreateFromXmlFile(string filename)
	{
		FCivManager manager = new FCivManager();
		
		// The load result is ignored, so a missing or partly bad file still gives a manager, and
		// possibly one with no civ list.
		manager.LoadXml(filename);
		
		return manager;
	}

	/// <summary>
	/// Populate the civ manager from an xml file.
	/// </summary>
	/// <param name="filename">Xml file to retrieve data from.</param>
	/// <returns>Whether loading was successful.</returns>
	public bool LoadXml(string filename)
	{
		mFilename = filename;
		
		XmlElement root = FUtil.LoadXmlAsset(filename);
		if(root == null)
			return false;
		
		if(!LoadXml(root))
			return false;
		
		return true;
	}

	/// <summary>
	/// Populate the civ manager from an xml element found in an xml file.
	/// </summary>
	/// <param name="xml">The xml element containing the civ data.</param>
	/// <returns>A fully populated civ manager class.</returns>
	[DataDeserializationHandler]
	public static FCivManager CreateFromXml(string xml)
	{
		FCivManager manager = new FCivManager();
		
		XmlDocument doc = new XmlDocument();
		// Throws on malformed XML instead of returning null.
		doc.LoadXml(xml);
		
		manager.LoadXml(doc.DocumentElement);
		
		return manager;
	}

	/// <summary>
	/// Method to fill in the civ manager's data using an xml element.
	/// </summary>
	/// <param name="root">Xml node to extract data from.</param>
	/// <returns>Whether the load was successful.</returns>
	public bool LoadXml(XmlElement root)
	{
		// create the data structures
		mCivs = new List<FCiv>();
		// Rebuilt on each load, so reloading replaces all civs instead of merging.
		mCivDictionary = new Dictionary<string, FCiv>();
		
		// reset the ID
		mNextID = 0;
		
		bool retValue = true;
				
		foreach(XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;

			FCiv civ = new FCiv();
			
			// IDs advance only on success, so each civ's ID equals its index in the list and
			// GetCiv(int) can index directly.
			civ.ID = this.mNextID;
			
			bool success = civ.LoadXml(node as XmlElement);

			if(success)
			{
				mCivs.Add(civ);
				// A repeated civ name throws here after the civ is already in the list.
				mCivDictionary.Add(civ.Name, civ);
				mNextID ++;
			}
			else
			{
				// One bad civ marks the load failed, but the rest still load.
				retValue = false;
			}
		}
		
		return retValue;
	}

	/// <summary>
	/// Retrieves the number of civs in the manager.
	/// </summary>
	/// <returns>Number of civs.</returns>
	public int GetNumberCivs()
	{
		return mCivs.Count;
	}

	/// <summary>
	/// Gets a civ by name.
	/// </summary>
	/// <param name="name">Name of civ to query.</param>
	/// <returns>The civ with the name found in the dictionary.</returns>
	public FCiv GetCiv(string name)
	{
		if(name == null)
			return null;
		
		FCiv civ;

		if(mCivDictionary.TryGetValue(name, out civ))
			return civ;
		
		return null;
	}

	/// <summary>
	/// Gets a civ by ID.
	/// </summary>
	/// <param name="id">ID of civ to query.</param>
	/// <returns>The civ with the id specified, if found in the list of civs.</returns>
	public FCiv GetCiv(int id)
	{
		if(id >= 0 && id < mCivs.Count)
			return mCivs[id];
		
		return null;
	}

	
}
