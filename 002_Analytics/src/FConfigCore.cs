/*
 * Applies text configuration through reflection to static members of the type held in
 * mDerivedType. ProcessString parses each line into a name and a typed value and passes them to
 * Set, which tries a property and then a field. Values that no member accepts are kept in
 * mNonPropertyStrings, where GetString finds them.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Collections.Generic;

public class FConfigCore {
	protected static Type mDerivedType = null;
	public static string AssetBundleRootURL = null;
	
	protected static Dictionary<string, string> mNonPropertyStrings = new Dictionary<string, string>();
	
	public static bool ObfuscateAndCompressInEditor {
		get;
		set;
	}
	
	public static bool FailOnBadSignatureInEditor {
		get;
		set;
	}
	
	public static bool ForceUnityLog {
		get;
		set;
	}
	
	public static void ProcessString(string str) {
		string[] lines = str.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
		
		for(int i = 0; i < lines.Length; ++i) {
			string line = lines[i].Trim();
			// skip comments
			if(line.Length == 0 || (line.Length >= 2 && line[0] == '/' && line[1] == '/')) {
				continue;	
			}
			int pos = line.IndexOf('=');
			if(pos < 0) {
				// A bare name sets a bool member to true; a leading minus, as in -Logging, sets it
				// to false.
				bool value = true;
				if(line[0] == '-') {
					value = false;
					line = line.Substring(1);
				}
				line = line.Trim();
				if(line.Length <= 0) {
					continue;
				}
				FConfigCore.Set(line, value);
				continue;
			}
			string name = line.Substring(0, pos);
			name = name.Trim();
			if(name.Length <= 0) {
				continue;
			}
			string value1 = line.Substring(pos + 1);
			value1 = value1.Trim();
			if(value1.Length <= 0) {
				continue;
			}
			
			int intVal1 = 0;
			float floatVal1 = 0.0f;
			bool boolVal1 = false;
			bool succeeded1 = false;
			// Quoted values stay strings with the quotes removed: "abc" gives abc, and an
			// unterminated "abc also gives abc.
			if(value1[0] == '"') {
				int endpos = 0;
				if(value1[value1.Length - 1] == '"') {
					endpos = value1.Length - 2;
				} else {
					endpos = value1.Length - 1;
				}
				value1 = value1.Substring(1, endpos);
				succeeded1 = FConfigCore.Set(name, value1);
			} else if(FParse.TryInt(value1, out intVal1)) {
				succeeded1 = FConfigCore.Set(name, intVal1);
			} else if(FParse.TryFloat(value1, out floatVal1)) {
				succeeded1 = FConfigCore.Set(name, floatVal1);
			} else if(FParse.TryBool(value1, out boolVal1)) {
				succeeded1 = FConfigCore.Set(name, boolVal1);
			} else {
				succeeded1 = FConfigCore.Set(name, value1);
			}
			// A rejected value is still kept so that GetString can return it.
			if(!succeeded1) {
				mNonPropertyStrings[name] = value1;
			}
		}
	}
	
	public static bool SetField<T>(string name, T val) {
		FieldInfo fieldInfo = mDerivedType.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
		if(fieldInfo == null) {
			return false;
		}
		
		// Only an exact type match, or an int written into a float member, is accepted; anything
		// else returns false.
		if(fieldInfo.FieldType == typeof(T)) {
			fieldInfo.SetValue(null, val);
			return true;
		} else if(fieldInfo.FieldType == typeof(float) && typeof(T) == typeof(int)) {
			fieldInfo.SetValue(null, val);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Properties are searched before fields, and both lookups include non-public static members
	/// and static members of base types.
	/// </summary>
	public static bool Set<T>(string name, T val) {
		PropertyInfo property = mDerivedType.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		if(property == null) {
			if(SetField<T>(name, val)) {
				return true;
			}
			return false;
		}

		if(property.PropertyType == typeof(T)) {
			property.SetValue(null, val, null);
			return true;
		} else if(property.PropertyType == typeof(float) && typeof(T) == typeof(int)) {
			property.SetValue(null, val, null);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Reads a property's current value as text; when no property has that name, it falls back to
	/// the stored unmatched strings.
	/// </summary>
	public static string GetString(string name) {
		PropertyInfo property = mDerivedType.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		if(property != null) {
			System.Object val = property.GetValue(null, null);
			if(val == null) {
				return null;	
			}
			return val.ToString();
		}
		
		return mNonPropertyStrings.Get(name);
	}
}
