/*
 * Holds per-item-type customization choices in memory and round-trips them through XML save data,
 * alongside a table of customization definitions loaded from a data asset. Both tables are static,
 * so every FCustomizationManager instance shares them. SetCustomizationChoice and LoadPlayerData
 * create one FCustomizationSelections per item type name on demand. GetCustomizationChoice reads
 * the stored choice and, when asked, falls back to the category's DefaultOption. LoadPlayerData
 * clears stored selections before reading, while LoadXml adds definitions without clearing, so a
 * repeated name replaces the earlier entry.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


public class FCustomizationSelections {
    /// <summary>
    /// Maps category name to the chosen option; a later SetChoice for the same category overwrites
    /// the earlier one.
    /// </summary>
    protected Dictionary<string, string> mChoices = new Dictionary<string, string>();
    public FCustomizationSelections( ) {
    }
    public string GetChoice( string category ) {
        // A null key would make the Dictionary lookup throw, so null is returned instead; an
        // unknown category also yields null because TryGetValue leaves the out value at its
        // default.
        if (category == null) {
            return null;
        }
        string choice = null;
        mChoices.TryGetValue(category, out choice);
        return choice;
    }
    public void SetChoice( string category, string choice ) {
        mChoices[category] = choice;
    }
    /// <summary>
    /// Writes one Choice element per entry, with Name and Value attributes, which LoadPlayerData
    /// reads back.
    /// </summary>
    public void SavePlayerData( XmlElement root ) {
        foreach (KeyValuePair<string, string> pair in mChoices) {
            root.AddChild("Choice", null, new object[]{
                "Name", pair.Key,
                "Value", pair.Value,
            });
        }
    }
    /// <summary>
    /// Merges into the existing choices rather than replacing them. Children missing Name or Value
    /// are skipped, the tag name is not checked, and a repeated Name keeps the last value read.
    /// </summary>
    public void LoadPlayerData( XmlElement root ) {
        foreach (XmlNode subNode in root.ChildNodes) {
            if (subNode.NodeType != XmlNodeType.Element) {
                continue;
            }

            var subElement = subNode as XmlElement;
            string name = subElement.GetAttrib("Name");
            if (name == null) {
                continue;
            }

            string value = subElement.GetAttrib("Value");
            if (value == null) {
                continue;
            }

            mChoices[name] = value;
        }
    }
}

public class FCustomizationManager {
    public FCustomizationManager( ) {
    }

    /// <summary>
    /// Keyed by item type name, the same string that SetCustomizationChoice and the save data use.
    /// </summary>
    protected static Dictionary<string, FCustomizationSelections> mCustomizationSelections = new Dictionary<string, FCustomizationSelections>();
    protected static Dictionary<string, FCustomization> mCustomizations = new Dictionary<string, FCustomization>();

    /// <summary>
    /// Returns false only when the asset fails to load, since LoadXml always reports true.
    /// </summary>
    public static bool Init() {
        XmlElement xml = FUtil.LoadXmlAsset("Data/Customizations");
        if (xml == null) {
            return false;
        }

        return LoadXml(xml);
    }

    public static bool LoadXml( XmlElement root ) {
        foreach (XmlNode node in root.ChildNodes) {
            if (node.NodeType != XmlNodeType.Element) {
                continue;
            }

            // Children that CreateFromXml rejects with null are skipped instead of aborting the
            // whole load.
            FCustomization customization = FCustomization.CreateFromXml(node as XmlElement);
            if (customization == null) {
                continue;
            }

            mCustomizations[customization.Name] = customization;
        }

        return true;
    }

    public static FCustomization GetCustomization( string customizationName ) {
        if (customizationName == null) {
            return null;
        }
        FCustomization customization = null;
        mCustomizations.TryGetValue(customizationName, out customization);
        return customization;
    }

    public static string GetCustomizationChoice( string itemTypeName, string category, bool defaultIfNoChoice ) {
        // Resolves the name through FApp.ItemTypeManager and defers to the FItemType overload.
        return FCustomizationManager.GetCustomizationChoice(FApp.ItemTypeManager.GetDefaultType(itemTypeName), category, defaultIfNoChoice);
    }

    /// <summary>
    /// A stored choice wins. Otherwise the result is null unless defaultIfNoChoice is set. For
    /// example, with no stored "Color" choice and defaultIfNoChoice true, the result is the
    /// DefaultOption of the item type's "Color" category.
    /// </summary>
    public static string GetCustomizationChoice( FItemType itemType, string category, bool defaultIfNoChoice ) {
        if (itemType == null || itemType.Name == null) {
            return null;
        }

        FCustomizationSelections selections = null;
        FCustomizationManager.mCustomizationSelections.TryGetValue(itemType.Name, out selections);
        string choice = null;
        if (selections != null) {
            choice = selections.GetChoice(category);
            if (choice != null) {
                return choice;
            }
        }

        if (!(defaultIfNoChoice)) {
            return null;
        }

        if (itemType.Customization == null) {
            return null;
        }

        FCustomizationCategory cat = itemType.Customization.GetCategory(category);
        if (cat == null) {
            return null;
        }

        return cat.DefaultOption;
    }

	/// <summary>
	/// Creates the item type's selection set on first use, so callers need no setup step.
	/// </summary>
	public static void SetCustomizationChoice(string itemType, string category, string choice) {
        FCustomizationSelections selections = null;
        FCustomizationManager.mCustomizationSelections.TryGetValue(itemType, out selections);
        if (selections == null) {
            selections = new FCustomizationSelections();
            FCustomizationManager.mCustomizationSelections[itemType] = selections;
        }

        selections.SetChoice(category, choice);
    }

	public static void SavePlayerData(XmlElement root) {
        // root now points at the new Customizations wrapper, so each item type's element nests
        // inside it, where LoadPlayerData looks.
        root = root.AddChild("Customizations");
        foreach (KeyValuePair<string, FCustomizationSelections> pair in FCustomizationManager.mCustomizationSelections) {
            XmlElement child = root.AddChild("Customization", null, new object[]{
                "ItemType", pair.Key,
            });

            pair.Value.SavePlayerData(child);
        }
    }

	public static void LoadPlayerData(XmlElement root) {
        // Clearing first means a save without a Customizations element leaves no choices from an
        // earlier load behind.
        FCustomizationManager.ResetPlayerData();
        root = root.GetChild("Customizations");
        if (root == null) {
            return;
        }
        foreach (XmlNode subNode in root.ChildNodes) {
            if (subNode.NodeType != XmlNodeType.Element) {
                continue;
            }

            var subElement = subNode as XmlElement;
            string itemType = subElement.GetAttrib("ItemType");
            if (itemType == null) {
                continue;
            }

            FCustomizationSelections selections = null;
            // Reuses an existing set, so repeated ItemType elements merge their choices instead of
            // discarding earlier ones.
            FCustomizationManager.mCustomizationSelections.TryGetValue(itemType, out selections);
            if (selections == null) {
                selections = new FCustomizationSelections();
                FCustomizationManager.mCustomizationSelections[itemType] = selections;
            }
            selections.LoadPlayerData(subElement);
        }
    }

    public static void ResetPlayerData() {
        FCustomizationManager.mCustomizationSelections.Clear();
    }
}
