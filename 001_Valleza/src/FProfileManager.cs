/*
 * Keeps a registry of named player profiles in one XML save file and tracks which profile is
 * active. Init loads that list, or builds a Default profile when no data exists. After that,
 * AddProfile, DeleteProfile and the ActiveProfile setter change the shared dictionary, rewrite the
 * whole list through Save and raise change events. Each Profile caches a summary copied from
 * FApp.PlayerData by Update and round-trips it through XML. Init has to run first, because Save
 * uses sSaveFile and ActiveProfile looks up sActiveProfileName in sProfiles.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

public class FProfileManager
{
    #region Types

    /// <summary>
    /// Summary of one profile. Its fields change only through Update, which copies the current
    /// player data, or through Create, which reads them back from XML.
    /// </summary>
    public class Profile
    {
        protected string    mName;
        protected string    mFilename;

        protected int       mGold;
        protected int       mLevel;
        protected int       mUpgrades;

        protected DateTime  mLifeRegenTime = DateTime.MinValue;
        protected DateTime  mSaveTime = DateTime.MinValue;

        /// <summary>
        /// With no filename, a profile named "B" gets "PlayerData_B.xml". An explicit empty string
        /// is kept as it is, because only null triggers the default.
        /// </summary>
        public Profile( string name, string filename = null )
        {
            if ( filename == null )
            {
                filename = String.Format( "PlayerData_{0}.xml", name );
            }

            mName = name;
            mFilename = filename;
        }

        public string Name                  { get { return mName; } }
        public int Gold                     { get { return mGold; } }
        public int Level                    { get { return mLevel; } }
        public int Upgrades                 { get { return mUpgrades; } }
        public DateTime LifeRegenTime       { get { return mLifeRegenTime; } }
        public DateTime SaveTime            { get { return mSaveTime; } }
        public string Filename              { get { return mFilename; } }

        /// <summary>
        /// Reading this on the active profile has a side effect: it refreshes the cached fields and
        /// restamps the save time to now, although nothing is written to disk.
        /// </summary>
        public string Status
        {
            get
            {
                // update profile from upgradeable data if active (active profile isn't truly
                // up to date until it is saved - this helps in the front-end)
                if ( Active )
                {
                    Update();
                }

                StringBuilder s = new StringBuilder();
                s.Append( "Level: " );
                s.Append( mLevel );
                s.Append( "\nGold: " );
                s.Append( mGold );
                s.Append( "\nUpgrades: " );
                s.Append( mUpgrades );
                s.Append( "\nSave Time: " );
                s.Append( mSaveTime.ToLongDateString() );
                return s.ToString();
            }
        }

        /// <summary>
        /// Compares references, so another Profile instance with the same name does not count as
        /// active.
        /// </summary>
        public bool Active                  { get { return (this == FProfileManager.ActiveProfile); } }
        public bool IsDefault               { get { return (mName == FProfileManager.sDefaultProfileName); } }
        /// <summary>
        /// DeleteProfile does not consult this, so it only protects profiles where callers check it
        /// first.
        /// </summary>
        public bool IsDeletable             { get { return !Active && !IsDefault; } }
        /// <summary>
        /// Only a profile never updated keeps DateTime.MinValue, through a save and a load.
        /// </summary>
        public bool Empty                   { get { return (mSaveTime == DateTime.MinValue); } }
        

        public override string ToString()
        {
            return String.Format( "Profile '{0}': Filename='{1}', SaveTime={2}", mName, mFilename, mSaveTime );
        }

        /// <summary>
        /// Copies whatever FApp.PlayerData currently holds, whichever profile this is, so it only
        /// describes this profile when called on the active one. When PlayerData is null, nothing
        /// changes, including the save time.
        /// </summary>
        public void Update()
        {
            if ( FApp.PlayerData != null )
            {
                mLevel = FApp.PlayerData.CurrentStoryLevel;
                mGold = FApp.PlayerData.Gold;
                mUpgrades = FApp.PlayerData.GetUpgradesOwnedCount();
                mLifeRegenTime = FApp.PlayerData.LifeRegenTime;

                mSaveTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Missing Gold, Level or Upgrades children fall back to 0. A missing Filename becomes an
        /// empty string, which the constructor keeps. Dates are read in local mode, matching how
        /// ToXmlElement writes them.
        /// </summary>
        public static Profile Create( XmlElement profileXml )
        {
            string name = profileXml.GetAttribute( "Name" );
            string filename = profileXml.GetChildValue( "Filename", string.Empty );

            Profile p = new Profile( name, filename );

            p.mGold        = profileXml.GetChildValue( "Gold", 0 );
            p.mLevel       = profileXml.GetChildValue( "Level", 0 );
            p.mUpgrades    = profileXml.GetChildValue( "Upgrades", 0 );

            p.mLifeRegenTime = XmlConvert.ToDateTime( profileXml.GetChildValue( "LifeRegenTime", string.Empty ), XmlDateTimeSerializationMode.Local );
            p.mSaveTime      = XmlConvert.ToDateTime( profileXml.GetChildValue( "SaveTime", string.Empty ), XmlDateTimeSerializationMode.Local );

            return p;
        }

        /// <summary>
        /// Name is stored as an attribute and everything else as child elements. The element is
        /// created by doc but not appended to it, so the caller attaches it.
        /// </summary>
        public XmlElement ToXmlElement( XmlDocument doc )
        {
            XmlElement profileXml = doc.CreateElement( "Profile" );

            profileXml.AddAttribute( "Name", mName );

            profileXml.AddChild( "Gold", mGold );
            profileXml.AddChild( "Level", mLevel );
            profileXml.AddChild( "Upgrades", mUpgrades );

            // Writes this profile's own cached regen time.
            profileXml.AddChild( "LifeRegenTime", XmlConvert.ToString( mLifeRegenTime, XmlDateTimeSerializationMode.Local ) );
            // Writes this profile's own save time, stamped when it was last updated.
            profileXml.AddChild( "SaveTime", XmlConvert.ToString( mSaveTime, XmlDateTimeSerializationMode.Local ) );

            profileXml.AddChild( "Filename", mFilename );

            return profileXml;
        }

        /// <summary>
        /// Deletes the save file named by this profile. The Default profile is skipped, so its file
        /// survives.
        /// </summary>
        public void CleanUp()
        {
            // cleanup the temporary save file
            if ( !IsDefault )
            {
                FSaveFile file = new FSaveFile( mFilename, true, true, false, true );
                file.Delete();
            }
        }
    }

    #endregion // Types

    #region Class Variables and Accessors

    protected const string sProfilesFilename = "PlayerProfiles.xml";
    protected const string sDefaultProfileName = "Default";

    // initialized to null so we can do null checks when passing event stubs to places
    public static event System.Action      ActiveChanged = null;
    public static event System.Action      ProfileListChanged   = null;

    protected static FSaveFile                  sSaveFile = null;
    /// <summary>
    /// Keyed by profile name, and each key equals its Profile.Name. Save writes profiles in this
    /// dictionary's enumeration order.
    /// </summary>
    protected static Dictionary<string, Profile> sProfiles = new Dictionary<string, Profile>();
    /// <summary>
    /// Stays null until Init or PopulateDefault sets it. Every ActiveProfile read indexes sProfiles
    /// with it.
    /// </summary>
    protected static string                     sActiveProfileName = null;

    public static Dictionary<string, Profile> Profiles
    {
        get { return sProfiles; }
    }

    /// <summary>
    /// Builds a new list on each read, so sorting never reorders the dictionary itself.
    /// </summary>
    public static List<Profile> ProfilesSorted
    {
        get
        {
            // get our string-to-profile keys and sort them, with the default profile coming out first
            List<string> keys = new List<string>( sProfiles.Keys );
            // Default always sorts first and the other names use string.CompareTo; for example,
            // keys C, Default and A come out as Default, A, C.
            keys.Sort( (string a, string b) => {
                if ( a == b )
                {
                    return 0;
                }
                if ( a == FProfileManager.sDefaultProfileName )
                {
                    return -1;
                }
                else if ( b == FProfileManager.sDefaultProfileName )
                {
                    return 1;
                }
                else
                {
                    return a.CompareTo( b );
                }
            } );

            // convert the sorted keys into the profiles they refer to
            List<Profile> sortedList = new List<Profile>( sProfiles.Count );
            foreach ( string key in keys )
            {
                sortedList.Add( sProfiles[key] );
            }
            return sortedList;
        }
    }

    public static Profile ActiveProfile
    {
        get { return sProfiles[sActiveProfileName]; }
        // A profile whose name is not in sProfiles is ignored, and so is re-selecting the current
        // name. The outgoing profile is updated before the name switches, so it captures the data
        // being replaced. Save then records the new Active name. After that, player data is reset
        // and reloaded, owned upgrades are reapplied, and the event fires last, once the new state
        // is in place.
        set
        {
            if ( sProfiles.ContainsKey( value.Name ) )
            {
                if ( value.Name != sActiveProfileName )
                {
                    sProfiles[sActiveProfileName].Update();
                    sActiveProfileName = value.Name;

                    Save();
                    FApp.ResetUpgradeableData();
                    FApp.ReloadPlayerData();

                    FApp.UpgradeManager.ApplyOwnedUpgrades( FApp.PlayerData );

                    if ( ActiveChanged != null )
                    {
                        ActiveChanged();
                    }
                }
            }
        }
    }

    #endregion // Class Variables and Accessors

    private FProfileManager() { }

    #region Public Methods

    /// <summary>
    /// In the PopulateDefault branch nothing is written to disk until a later change calls Save.
    /// </summary>
    public static void Init()
    {
        // load the profile list data
        sSaveFile = new FSaveFile( sProfilesFilename, true, true, true, true );
        sSaveFile.Load();

        // process the data
        string data = sSaveFile.DataAsUTF8String;

        // if there is no profile list data, we need to create a default
        if ( data == null )
        {
            PopulateDefault();
        }
        else
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Any exception from parsing or loading is discarded. This leaves whatever profiles
            // were added before the failure, and the active name is left unset if Load did not
            // reach its end.
            try
            {
                xmlDoc.LoadXml( data );
                XmlElement root = xmlDoc.DocumentElement;
                if ( root != null )
                {
                    // load the profile list from our profile list element
                    Load( root );
                }
            }
            catch ( Exception ) { }
        }
    }

    /// <summary>
    /// Automatic names count up from 'A'; with A and B taken, the new profile is "C", and the
    /// search keeps going past 'Z'. An explicit name that already exists returns without saving or
    /// raising the event.
    /// </summary>
    public static void AddProfile( string name = null )
    {
        if ( name == null )
        {
            int num = (int)'A';
            do
            {
                name = ((char)num++).ToString();
            }
            while ( sProfiles.ContainsKey( name ) );
        }

        if ( sProfiles.ContainsKey( name ) )
        {
            return;
        }

        // Never updated here, so the new profile keeps DateTime.MinValue and reports Empty.
        Profile p = new Profile( name );

        sProfiles.Add( name, p );
        Save();

        if ( ProfileListChanged != null )
        {
            ProfileListChanged();
        }
    }

    /// <summary>
    /// An unknown name does nothing. The entry is removed before its file is deleted and the list
    /// is saved, so the saved list no longer contains it.
    /// </summary>
    public static void DeleteProfile( string name )
    {
        Profile p;
        if ( sProfiles.TryGetValue( name, out p ) )
        {
            sProfiles.Remove( name );
            p.CleanUp();
            Save();

            if ( ProfileListChanged != null )
            {
                ProfileListChanged();
            }
        }
    }

    #endregion // Public Methods

    #region Private Methods

    /// <summary>
    /// Rebuilds the whole document every time, with root ComboProfiles and an Active attribute.
    /// Profiles are not updated here, so each entry holds whatever it last cached.
    /// </summary>
    protected static void Save()
    {
        // create the xml document (this will also create the root element)
        XmlElement profilesXml = FUtil.CreateXmlDoc( "ComboProfiles", "Active", sActiveProfileName );

        // save out the profiles
        foreach ( KeyValuePair<string, Profile> pair in sProfiles )
        {
            profilesXml.AppendChild( pair.Value.ToXmlElement( profilesXml.OwnerDocument ) );
        }

        // save the profile list element
        sSaveFile.Save( profilesXml );
    }

    /// <summary>
    /// Adds to the existing dictionary. A name repeated in the XML makes Dictionary.Add throw, and
    /// Init's catch swallows that.
    /// </summary>
    protected static void Load( XmlElement root )
    {
        XmlNodeList profileNodes = root.SelectNodes( "Profile" );
        foreach ( XmlNode node in profileNodes )
        {
            // parse the profile and add to the pending list
            Profile p = Profile.Create(node as XmlElement );
            sProfiles.Add( p.Name, p );
        }

        // set the active profile
        string activeName = root.GetAttribute( "Active" );
        // An Active attribute that is missing or names no loaded profile falls back to the name
        // Default.
        if ( sProfiles.ContainsKey( activeName ) )
        {
            sActiveProfileName = activeName;
        }
        else
        {
            // otherwise, fallback to Default
            sActiveProfileName = sDefaultProfileName;
        }
    }

    protected static void PopulateDefault()
    {
        // The Default profile uses PlayerData.xml rather than the generated
        // PlayerData_Default.xml. Update stamps a save time when player data is already loaded.
        Profile p = new Profile( sDefaultProfileName, "PlayerData.xml" );
        p.Update();
        sProfiles.Add( sDefaultProfileName, p );
        sActiveProfileName = sDefaultProfileName;
    }

    #endregion // Private Methods
}
