/*
 * Holds one step of a story or tutorial sequence, loaded from an XML element, together with the
 * impact effect objects spawned for it at runtime. FStoryEventSet loads a container element. Its
 * Require children become loot requirements, and every other child element becomes an FStoryEvent
 * stamped with the set's tutorial and level names. CheckRequirements gates the whole set on all of
 * its requirements. FadeParticleSystems fades the runtime effect objects and then drops them.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class FStoryEvent {
  public enum CharacterSides{
    Left,
    Right
  }

  /// <summary>
  /// Duration passed to each wrapper's FadeParticleSystems call.
  /// </summary>
  protected const float cParticleFadeDuration = 2.0f;

  public string CharacterName { get; set; }
  public string CharacterVisibleName { get; set; }
  public Color CharacterColor { get; set; }
  public CharacterSides CharacterSide { get; set; }
  public string Title { get; set; }
  public string Text { get; set; }
  public float Duration { get; set; }
  public bool HideNextButton { get; set; }
  public string EventName { get; set; }
  public bool UseCollider { get; set; }
  public string PageName { get; set; }
  public string ButtonName { get; set; }
  public string GOName { get; set; }
  /// <summary>
  /// Stays null until the first ImpactEffect child is read, so readers must check for null.
  /// </summary>
  public List<ImpactEffectData> mImpactEffectDataList;
  /// <summary>
  /// Filled by AddImpactEffect and created on first use. FadeParticleSystems empties it.
  /// </summary>
  protected List<FGameObjectWrapper> mImpactEffectGOWs;
  public string PictureName { get; set; }
  public string TutorialName { get; set; }
  public string StartLevelAfter { get; set; }
  public string SetFlagAfter { get; set; }
  public string LevelName { get; set; }

  // It has two roles. Sometimes it's completion action to handle after onEnded. Othertimes it refers to something
  // that happens on completion rather than pressing next.
  public bool CompletionAction { get; set; }

  /// <summary>
  /// Effect and target names read from one ImpactEffect element. Both stay empty when the attribute
  /// is missing.
  /// </summary>
  public class ImpactEffectData {

    public ImpactEffectData() {
      mEffectName = string.Empty;
      mTargetName = string.Empty;
    }

    private String mEffectName = string.Empty;
    public string EffectName {  get { return mEffectName; } }

    private String mTargetName = string.Empty;
    public string TargetName {  get { return mTargetName; } }

    /// <summary>
    /// Returns false only for a null element. Missing attributes give empty strings.
    /// </summary>
    public virtual bool LoadXml(XmlElement root) {
      if (root == null) {
        return false;
      }
      mEffectName = root.GetAttrib("EffectName", string.Empty);
      mTargetName = root.GetAttrib("TargetName", string.Empty);
      return true;
    }

  } // ImpactEffectData

  public FStoryEvent() {
    CharacterName = string.Empty;
    CharacterVisibleName = string.Empty;
    CharacterColor = Color.white;
    CharacterSide = CharacterSides.Left;
    Title = string.Empty;
    Text = string.Empty;
    Duration = 0;
    HideNextButton = false;
    EventName = string.Empty;
    UseCollider = true;
    ButtonName = string.Empty;
    PageName = string.Empty;
    GOName = string.Empty;
    mImpactEffectDataList = null;
    PictureName = string.Empty;
    TutorialName = string.Empty;
    LevelName = string.Empty;
    CompletionAction = false;
    StartLevelAfter = string.Empty;
    SetFlagAfter = string.Empty;
  }

  /// <summary>
  /// Returns false only for a null root. Every missing attribute falls back to its default.
  /// </summary>
  public virtual bool LoadXml(XmlElement root) {
    if (root == null) {
      return false;
    }

    CharacterName = root.GetAttrib("Character", string.Empty);

    string characterColorString = root.GetAttrib("CharacterColor", string.Empty);
    CharacterColor = Color.white;
    if (!string.IsNullOrEmpty(characterColorString)) {
      CharacterColor = FUtil.ColorFromHex(characterColorString);
    } 

    string characterSideString = root.GetAttrib("CharacterSide", string.Empty);
    CharacterSide = CharacterSides.Left;
    // The parse is case-sensitive: "Right" sets Right, while "right" or "Top" leaves Left.
    if (!String.IsNullOrEmpty(characterSideString) && Enum.IsDefined(typeof(CharacterSides), characterSideString)) {
      CharacterSide = (CharacterSides)Enum.Parse(typeof(CharacterSides), characterSideString);
    }

    string title = root.GetAttrib("Title", string.Empty);
    string text = root.GetAttrib("Text", string.Empty);

    Duration = root.GetAttrib("Duration", 0.0f);

    HideNextButton = root.GetAttrib("HideNextButton", false);
    EventName = root.GetAttrib("EventName", string.Empty);
    PageName = root.GetAttrib("PageName", string.Empty);
    // The HighlightNode attribute fills ButtonName.
    ButtonName = root.GetAttrib("HighlightNode", string.Empty);
    UseCollider = root.GetAttrib("UseCollider", true);
    GOName = root.GetAttrib("GOName", string.Empty);
    
    PictureName = root.GetAttrib("Picture", string.Empty);

    CompletionAction = root.GetAttrib("CompletionAction", false);

    StartLevelAfter = root.GetAttrib("StartLevelAfter", string.Empty);
    SetFlagAfter = root.GetAttrib("SetFlagAfter", string.Empty);

    // Load impact effect data
    foreach(XmlNode node in root.ChildNodes) {
      if (node.NodeType != XmlNodeType.Element || !string.Equals(node.Name, "ImpactEffect")){
        continue;  
      }
      XmlElement element = node as XmlElement;
      if (element != null) {
        if (mImpactEffectDataList == null) {
          mImpactEffectDataList = new List<ImpactEffectData>();
        }
        ImpactEffectData effectData = new ImpactEffectData();
        effectData.LoadXml(element);
        mImpactEffectDataList.Add(effectData);
      }
    }

    // Attribute values are tried as localization keys. When no entry exists, the raw value is
    // kept, so Title="Intro" with no entry stays "Intro".
    CharacterVisibleName = FLoc.GetStringOrNull(CharacterName);
    if (CharacterVisibleName == null){
      CharacterVisibleName = CharacterName;
    }

    Title = FLoc.GetStringOrNull(title);
    if (Title == null) {
      Title = title;
    }

    Text = FLoc.GetStringOrNull(text);
    if (Text == null) {
      Text = text;
    }

    if (string.IsNullOrEmpty(Text)) {
      string error = string.Empty;
      if (FUtil.Valid(title) || FUtil.Valid(text)) {
        error += "for ";
        if (FUtil.Valid(title)) {
          error = error + "Title = (" + title + ") ";
        }
        if (FUtil.Valid(text)) {
          error = error + "Text = (" + text + ")";
        }
      }
    }
    return true;
  }

  /// <summary>
  /// A null wrapper is ignored.
  /// </summary>
  public void AddImpactEffect(FGameObjectWrapper gameObjectWrapper) {
    if (gameObjectWrapper == null) {
      return;
    }
    if (mImpactEffectGOWs == null) {
      mImpactEffectGOWs = new List<FGameObjectWrapper>();
    }
    mImpactEffectGOWs.Add(gameObjectWrapper);
  }

  /// <summary>
  /// Wrappers whose GO is gone are skipped. The list is cleared afterwards, so a second call does
  /// nothing until new wrappers are added.
  /// </summary>
  public void FadeParticleSystems() {
    if (mImpactEffectGOWs == null) {
      return;
    }

    for (int i = 0; i < mImpactEffectGOWs.Count; i++) {
      if (mImpactEffectGOWs[i].GO == null) {
        continue;
      }

      mImpactEffectGOWs[i].FadeParticleSystems(cParticleFadeDuration);
    }

    mImpactEffectGOWs.Clear();
  }

}

public class FStoryEventSet {
  public List<FStoryEvent> StoryEvents = new List<FStoryEvent>();
  public List<FLootRequirement> Requirements = new List<FLootRequirement>();

  public string TutorialName {
    get; set;
  }
  
  public string LevelName {
    get; set;
  }

  public virtual bool LoadXml(XmlElement root){
		// Both lists are cleared first, so loading again replaces the previous events and
		// requirements.
		StoryEvents.Clear();
		Requirements.Clear();
    if (root != null){
      TutorialName = root.GetAttrib("TutorialName", string.Empty);
      LevelName = root.GetAttrib("LevelName", string.Empty);
    }
    // set up tutorial events
    foreach(XmlNode node in root.ChildNodes) {
      // we can have arbitrary comments anywhere
      if (node.NodeType != XmlNodeType.Element){
        // Comments and text between elements are skipped.
        continue;  
      }
      XmlElement child = node as XmlElement;
      if ( child.Name == "Require" ) {
        FLootRequirement req = FLootRequirement.CreateFromXml( child );
        if ( req != null ) { Requirements.Add( req ); }
      } else {
        // Every element other than Require becomes an event, whatever its tag. Only events whose
        // LoadXml succeeds are kept, and each gets the set's tutorial and level names.
        FStoryEvent storyEvent = new FStoryEvent();
        bool loaded = storyEvent.LoadXml(child);
        if (loaded) {
          storyEvent.TutorialName = TutorialName;
          storyEvent.LevelName = LevelName;
          StoryEvents.Add(storyEvent);
        }
      }
    }
    return true;
  }
  
  // Evaluates requirements, if any stored, to see whether this story event
  // should be used.
  public virtual bool CheckRequirements( FLootContext context ) {
    // Stops at the first requirement that fails. An empty list passes.
    for ( int i = 0; i < Requirements.Count; ++i ) {
      if ( !Requirements[i].Evaluate( context ) ) { return false; }
    }
    return true;
  }
}
