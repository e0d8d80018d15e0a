using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Xml;
using UnityEngine;

public static class FUtil {
	public const float cRecip255 = 1f / 255f;
	public const int cSecondsPerMinute = 60;
	public const int cSecondsPerHour = 60 * cSecondsPerMinute;
	public const int cSecondsPerDay = 24 * cSecondsPerHour;
	
	public static float Epsilon;
	public static SHA1 SHA1Provider = new SHA1CryptoServiceProvider();
	public static System.Text.UTF8Encoding StringEncodingUTF8 = new System.Text.UTF8Encoding();
	public static Dictionary<Type, object> mLerpFuncDictionary = new Dictionary<Type, object>();
	public static UnityEngine.Color TransparentBlack = new UnityEngine.Color(0, 0, 0, 0);
	
	static FUtil() {
		Epsilon = 0.0001f;

		// Initialize lerp function mapping dictionary
		mLerpFuncDictionary[typeof(float)] = new System.Func<float, float, float, float>(UnityEngine.Mathf.Lerp);
		mLerpFuncDictionary[typeof(int)] = new System.Func<int, int, float, int>(LerpInt);
		mLerpFuncDictionary[typeof(UnityEngine.Vector2)] = new System.Func<UnityEngine.Vector2, UnityEngine.Vector2, float, UnityEngine.Vector2>(UnityEngine.Vector2.Lerp);
		mLerpFuncDictionary[typeof(UnityEngine.Vector3)] = new System.Func<UnityEngine.Vector3, UnityEngine.Vector3, float, UnityEngine.Vector3>(UnityEngine.Vector3.Lerp);
		mLerpFuncDictionary[typeof(UnityEngine.Vector4)] = new System.Func<UnityEngine.Vector4, UnityEngine.Vector4, float, UnityEngine.Vector4>(UnityEngine.Vector4.Lerp);
		mLerpFuncDictionary[typeof(UnityEngine.Color)] = new System.Func<UnityEngine.Color, UnityEngine.Color, float, UnityEngine.Color>(UnityEngine.Color.Lerp);
	}
	
	/// <summary>
	/// Persistent application storage folder path.
	/// </summary>
	public static string DataPath { get; set; }

	/// <summary>
	/// Linearly interpolates between two int values, where t represents the
	/// blend value (0..1).
	/// </summary>
	/// <returns>The interpolated integer.</returns>
	public static int LerpInt(int a, int b, float t) {
		t = UnityEngine.Mathf.Clamp01(t);
		return (int)(a + (b - a) * t);
	}
	
	/// <summary>
	/// Linearly interpolates between two int values, where t represents the
	/// blend value (0..1).  Rounds to the nearest int value.
	/// </summary>
	/// <returns>The interpolated integer.</returns>
	public static int LerpIntRound(int a, int b, float t) {
		t = UnityEngine.Mathf.Clamp01(t);
		return (int)UnityEngine.Mathf.Round(a + (b - a) * t);
	}

	/// <summary>
	/// Swaps the values in the two values.
	/// </summary>
	public static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp = lhs;
        lhs = rhs;
        rhs = temp;
    }
	
	/// <summary>
	/// Asks the device what the maximum texture resolution it supports is.
	/// </summary>
	/// <returns>Size of the maximum square texture it supports.  
	/// Needs at least GLES2.0 support.</returns>
	public static int GetDeviceMaxTextureSize(){
#if UNITY_ANDROID && !UNITY_EDITOR
		using (var glClass = new UnityEngine.AndroidJavaClass("android.opengl.GLES20"))
		using (var intBufferClass = new UnityEngine.AndroidJavaClass("java.nio.IntBuffer"))
		{
			UnityEngine.AndroidJavaObject intBuffer = intBufferClass.CallStatic<UnityEngine.AndroidJavaObject> ("allocate", 1);
			int GL_MAX_TEXTURE_SIZE = glClass.GetStatic<int>("GL_MAX_TEXTURE_SIZE");
			glClass.CallStatic ("glGetIntegerv", GL_MAX_TEXTURE_SIZE, intBuffer);
			return intBuffer.Call<int> ("get", 0);
		}
#else
		return 4096;
#endif
	}
	
	/// <summary>
	/// Decrease the level of graphics quality, if it is not already at the lowest
	/// setting.
	/// </summary>
	public static void DecreaseQualityLevel(){
#if UNITY_ANDROID && !UNITY_EDITOR
		UnityEngine.QualitySettings.DecreaseLevel();
#endif
	}
	
	/// <summary>
	/// Gets the current quality setting level.
	/// </summary>
	/// <returns>The quality level.</returns>
	/// <seealso cref="UnityEngine.QualitySettings.GetQualityLevel"/>
	public static int GetQualityLevel(){
		return UnityEngine.QualitySettings.GetQualityLevel();
	}
	
	/// <summary>
	/// Sets the quality setting level.  Makes adjustments for the device's maximum
	/// supported texture size.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <seealso cref="UnityEngine.QualitySettings.SetQualityLevel"/>
	public static void SetQualityLevel(int level){
		UnityEngine.QualitySettings.SetQualityLevel(level);
		
		int minMipSize = GetMinMipSize();
		int curMip = UnityEngine.QualitySettings.masterTextureLimit;
		if(curMip < minMipSize){
			UnityEngine.QualitySettings.masterTextureLimit = minMipSize;
		}
	}
	
	public static int GetMinMipSize(){
		int mipLevel = 0;
		int devMax = GetDeviceMaxTextureSize();
		while(devMax > 0 && devMax < 4096){
			devMax *= 2;
			++mipLevel;
		}
		return mipLevel;
	}

	/// <summary>
	/// Raycasts without triggering on any objects marked with the isTrigger flag on their collider.
	/// </summary>
	/// <returns><c>true</c>, if a non-trigger collider was hit, <c>false</c> otherwise.</returns>
	/// <param name="origin">Origin.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="hitInfo">Hit info.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="layerMask">Layer mask.</param>
	public static bool RaycastWithoutTriggers(UnityEngine.Vector3 origin, 
											  UnityEngine.Vector3 direction, 
											  out UnityEngine.RaycastHit hitInfo, 
											  float distance = float.PositiveInfinity, 
											  int layerMask = Physics.DefaultRaycastLayers) {
		// Cast a ray on all colliders
		UnityEngine.RaycastHit[] hits = UnityEngine.Physics.RaycastAll(origin, direction, distance, layerMask);
		int bestHit = -1;
		float shortestDistance = float.MaxValue;
		
		// Find closest non-trigger hit.
		for (int i = 0; i < hits.Length; i++) {
			if (hits[i].collider.isTrigger) {
				continue;
			}
			
			if (hits[i].distance < shortestDistance) {
				bestHit = i;
				shortestDistance = hits[i].distance;
			}
		}
		
		if (bestHit < 0) {
			hitInfo = new UnityEngine.RaycastHit();
			return false;
		}
		
		hitInfo = hits[bestHit];
		return true;
	}

	/// <summary>
	/// Casts a sphere through the scene without triggering on any objects marked with the isTrigger flag on their collider.
	/// </summary>
	/// <returns>true, if a non-trigger collider was hit, false otherwise.</returns>
	/// <param name="origin">Origin.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="radius">Radius.</param>
	/// <param name="hitInfo">Hit info.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="layerMask">Layer mask.</param>
	public static bool SphereCastWithoutTriggers(UnityEngine.Vector3 origin, 
												 UnityEngine.Vector3 direction, 
												 float radius, 
												 out UnityEngine.RaycastHit hitInfo, 
												 float distance = float.PositiveInfinity, 
												 int layerMask = Physics.DefaultRaycastLayers) {
		// Cast a sphere on all colliders
		UnityEngine.RaycastHit[] hits = UnityEngine.Physics.SphereCastAll(origin, radius, direction, distance, layerMask);
		int bestHit = -1;
		float shortestDistance = float.MaxValue;
		
		// Find closest non-trigger hit.
		for (int i = 0; i < hits.Length; i++) {
			if (hits[i].collider.isTrigger) {
				continue;
			}
			
			if (hits[i].distance < shortestDistance) {
				bestHit = i;
				shortestDistance = hits[i].distance;
			}
		}
		
		if (bestHit < 0) {
			hitInfo = new UnityEngine.RaycastHit();
			return false;
		}
		
		hitInfo = hits[bestHit];
		return true;
	}

    // Method to convert the location of a screen touch to the world point on the sim box 
    public static UnityEngine.Vector3 ConvertTouchToWorldPoint(UnityEngine.Vector2 p, float worldZ)
    {
        return ConvertTouchToWorldPoint(UnityEngine.Camera.main, p, worldZ);
    }

    // Method to convert the location of a screen touch to the world point on the sim box 
    public static UnityEngine.Vector3 ConvertTouchToWorldPoint(UnityEngine.Camera camera, UnityEngine.Vector2 p, float worldZ)
    {
        var v = camera.ScreenToWorldPoint(new UnityEngine.Vector3(p.x, p.y, 0));

        // clamp to the z-plane of the ground
        v.z = worldZ;

        return v;
    }

    public static float smoothstep(float x)
    {
        return (x * x * (3 - 2 * x));
    }


    public static float smoothstep(float minVal, float maxVal, float x)
    {
        // Scale, and clamp x to 0..1 range
        x = UnityEngine.Mathf.Clamp01((x - minVal) / (maxVal - minVal));
        return smoothstep(x);
    }

    //! Enables or disables the specific named children to the this game objet.
    //! Is recursive, either all at the root level, or can visit all siblings at any level
    public static void EnableChildrenRecursive(UnityEngine.GameObject parent, List<string> names, bool enable)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            UnityEngine.GameObject child = parent.transform.GetChild(i).gameObject;
            if (names.Contains(child.name))
                child.SetActive(enable);

            // now recurse.
            EnableChildrenRecursive(child, names, enable);
        }
    }

    public static void Shuffle<T>(IList<T> list, int startIndex = 0, int endIndex = -1)
    {
        if (endIndex < 0 || endIndex > list.Count - 1)
            endIndex = list.Count - 1;

        for (int i = startIndex; i < endIndex; ++i)
        {
            int j = (int)FRandom.Generic.RangeUInt((uint)i, (uint)endIndex);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    //! Method for getting a random element from a list.
    public static T GetRandomElement<T>(this List<T> list)
    {
        T element = default(T);

        if (list != null && list.Count > 0)
        {
            element = list[(int)FRandom.Generic.RangeUInt(0, (uint)(list.Count - 1))];
        }

        return element;
    }

    public static List<T> Clone<T>(List<T> other) where T : System.ICloneable
    {

        List<T> clone = null;

        if(other != null)
        {
            clone = new List<T>(other.Count);
            for(int i=0; i<other.Count; ++i)
            {
                clone.Add((T)other[i].Clone());
            }
        }

        return clone;
    }

    //  Creates a deep copy of the dictionary.  Assumes that V is a reference type
    //  that implements ICloneable.
    public static Dictionary<K, V> Clone<K, V>(Dictionary<K, V> other) where V : System.ICloneable
    {
        Dictionary<K, V> clone = null;

        if (other != null)
        {
            clone = new Dictionary<K, V>(other.Count);
            foreach(KeyValuePair<K,V> pair in other)
            {
                clone.Add( pair.Key, (V)pair.Value.Clone());
            }
        }

        return clone;
    }

	/// <summary>
	/// Merges the values of the given dictionary and this one.
	/// </summary>
	/// <returns>The number of key/value pairs added to this dictionary.</returns>
	/// <param name="other">Other.</param>
	/// <param name="ignoreDuplicateKeys">If set to <c>true</c> the old value for a given duplicate key is left in place.</param>
	/// <param name="me">Me.</param>
	/// <typeparam name="K">The 1st type parameter.</typeparam>
	/// <typeparam name="V">The 2nd type parameter.</typeparam>
	public static int Add<K, V>(this Dictionary<K, V> me, Dictionary<K, V> other, bool ignoreDuplicateKeys = true) {
		int keyCount = 0;
		
		if (other != null) {
			foreach (KeyValuePair<K,V> kvp in other) {
				if (!me.ContainsKey(kvp.Key)) {
					me.Add(kvp.Key, kvp.Value);
					keyCount++;
				} else if (!ignoreDuplicateKeys) {
					// overwrite the old key value
					me[kvp.Key] = kvp.Value;
				}
			}
		}
		
		return keyCount;
	}


    public static double ToUnixTimestamp(this DateTime dt)
    {
        return (dt - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    //! Extension function for string not null || empty
    public static bool Valid(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }

			/// <summary>
			/// Removes emoji characters from the input string.
			/// </summary>
			/// <returns>The string without emoji.</returns>
	public static string StripEmoji(this string s) {
		if (s == null) {
			return null;
		}
		return CommonExpressions.Emoji.Replace(s, string.Empty);
	}

	/// <summary>
	/// Removes the prefix from s.
	/// </summary>
	/// <returns>The prefix.</returns>
	/// <param name="s">S.</param>
	/// <param name="prefix">Prefix.</param>
	public static string RemovePrefix(this string s, string prefix) {
		if (!s.StartsWith(prefix)) {
			return s;
		}
		
		return s.Substring(prefix.Length);
	}

			/// <summary>
			/// Converts a P31 Default username to a localized numbered display name, 
			/// otherwise returns username with stripped user emojis.
			/// </summary>
			/// <param name="username"></param>
			/// <returns></returns>
	public static string GetUsernameDisplay(string username) {
		if (username == null) {
			return null;
		}
		string printVal = StripEmoji(username);
		if (IsDefaultUserName(username)) {
			int hash = Math.Abs(printVal.GetHashCode() % 9999);
			printVal = FLoc.Format("DefaultUsername", hash);
		}
		return printVal;
	}

		/// <summary>
		/// Returns true if the username is a P31 "default username", which is
		/// a random GUID.
		/// </summary>
		/// <param name="username"></param>
		/// <returns></returns>
	public static bool IsDefaultUserName(string username) {
		const string defaultUsernamePattern = @"^[a-fA-F0-9]{8}(-[a-fA-F0-9]{4}){3}-[a-fA-F0-9]{1}$";
		return username != null && Regex.IsMatch(username, defaultUsernamePattern);
	}

	//! Get an enum from a string
	public static bool EnumTryParse<T>(string name, ref T result) {
		if (name == null ) {
			return false;
		}

		if ( !Enum.IsDefined(typeof(T), name ) ) {
			return false;
		}

		result = (T)Enum.Parse( typeof( T ), name );

		return ( true );
	}

//! Simple algorithm to balance word-wrap alignment.
//! Splits up a string into equal line readings wrapping only on word boundaries
    public static string BalancedWordWrap(string input, int lines)
    {
        if (lines <= 1)
        {
            return input;
        }
        int totalChars = input.Length;
        int charsPerLine = Mathf.CeilToInt((float)totalChars / lines);

        string output = string.Empty;
        int idx = 0;
        int runningIdx = 0;
        while (idx < totalChars)
        {
			if (runningIdx >= charsPerLine && input[idx] == ' ') {
				output += '\n';
                runningIdx = -1;
			} else {
				output += input[idx];
			}

            ++idx;
            ++runningIdx;
        }

        return output;
    }

	/// <summary>
	/// Parses a given time interval into a formatted string.
	/// Example TimeIntervalToString( 400000 ) --> 4 days 15 hours 6 minutes 40 seconds
	/// </summary>
	/// <returns> Formatted string representation of the parsed time interval</returns>
	/// <param name="timeInSeconds">Time interval in seconds</param>
	public static string TimeIntervalToString( float timeInSeconds ) {
    	string strOutput = string.Empty;

    	int timeInDays = Mathf.FloorToInt( timeInSeconds / cSecondsPerDay );
    	timeInSeconds -= timeInDays * cSecondsPerDay;

    	if ( timeInDays > 1 ) {
    		strOutput += timeInDays.ToString() + " days ";
    	} else if ( timeInDays == 1 ) {
    		strOutput += timeInDays.ToString() + " day ";
    	}

    	int timeInHours = Mathf.FloorToInt( timeInSeconds / cSecondsPerHour );
    	timeInSeconds -= timeInHours * cSecondsPerHour;

    	if ( timeInHours > 1 ) {
    		strOutput += timeInHours.ToString() + " hours ";
    	} else if ( timeInHours > 0 ) {
    		strOutput += timeInHours.ToString() + " hour ";
    	}

    	int timeInMinutes = Mathf.FloorToInt( timeInSeconds / cSecondsPerMinute );
    	timeInSeconds -= timeInMinutes * cSecondsPerMinute;

    	if ( timeInMinutes > 1 ) {
    		strOutput += timeInMinutes.ToString() + " minutes ";
    	} else if ( timeInMinutes == 1 ) {
    		strOutput += timeInMinutes.ToString() + " minute ";
    	}

    	int roundedInSeconds = Mathf.RoundToInt( timeInSeconds );

    	if ( roundedInSeconds > 1 ) {
    		strOutput += roundedInSeconds.ToString() + " seconds";
    	} else if ( roundedInSeconds == 1 ) {
    		strOutput += roundedInSeconds.ToString() + " second";
    	}

    	// Removed trailing space
    	strOutput = strOutput.TrimEnd( ' ' );

    	return strOutput;
    }

//! Returns the number of days, hours, minutes, and seconds as an abbreviated string, for instance
//! ( 1 day, 5 hrs )
    public static string TimeIntervalToAbbrv(float timeInSeconds, int maxFields = 4)
    {
        int days;
        int hours;
        int minutes;
        int seconds;
        TimeIntervalToDHMS(timeInSeconds, out days, out hours, out minutes, out seconds);
        
        string output = string.Empty;
        int numFields = 0;

        if (days > 0 && numFields < maxFields)
        {
            output += days.ToString() + FLoc.GetString("TimeDisplay.DaysAbbrev", false) + " ";
            numFields++;
        }

        if (days > 0 || hours > 0)
        {
            if (numFields < maxFields)
            {
                output += hours.ToString() + FLoc.GetString("TimeDisplay.HoursAbbrev", false) + " ";
                numFields++;
            }
        }

        if (days > 0 || hours > 0 || minutes > 0)
        {
            if (numFields < maxFields)
            {
                output += minutes.ToString() + FLoc.GetString("TimeDisplay.MinutesAbbrev", false) + " ";
                numFields++;
            }
        }

        if(numFields < maxFields)
        {
            output += seconds.ToString() + FLoc.GetString("TimeDisplay.SecondsAbbrev", false);
            numFields++;
        }

        return output;
    }

    //! Returns the number of days, hours, minutes, and seconds that are in the given number of seconds.
    public static void TimeIntervalToDHMS(float timeInSeconds, out int days, out int hours, out int minutes, out int seconds)
    {
        days = Mathf.FloorToInt(timeInSeconds / cSecondsPerDay);
        timeInSeconds -= days * cSecondsPerDay;
        
        hours = Mathf.FloorToInt(timeInSeconds / cSecondsPerHour);
        timeInSeconds -= hours * cSecondsPerHour;

        minutes = Mathf.FloorToInt(timeInSeconds / cSecondsPerMinute);
        timeInSeconds -= minutes * cSecondsPerMinute;

        seconds = Mathf.FloorToInt(timeInSeconds);
    }

    //! Returns a localized string with the days, or with hours, minutes and seconds
	public static string TimeIntervalToDHMS(float timeInSeconds, bool hideHoursIfAble = false) {

		int timeInDays = Mathf.FloorToInt(timeInSeconds / cSecondsPerDay);
		timeInSeconds -= timeInDays * cSecondsPerDay;

		int timeInHours = Mathf.FloorToInt(timeInSeconds / cSecondsPerHour);
		timeInSeconds -= timeInHours * cSecondsPerHour;

		int timeInMinutes = Mathf.FloorToInt(timeInSeconds / cSecondsPerMinute);
		timeInSeconds -= timeInMinutes * cSecondsPerMinute;

        int roundedInSeconds = Mathf.CeilToInt(timeInSeconds);

        if(timeInDays > 0)
        {
			return FLoc.Format("TimeDisplay.DaysBasic", timeInDays);
        }
        if(hideHoursIfAble && timeInHours <= 0)
        {
			return FLoc.Format("TimeDisplay.SimpleTimeMS", timeInMinutes, roundedInSeconds);
        }

		return FLoc.Format("TimeDisplay.SimpleTime", timeInHours, timeInMinutes, roundedInSeconds);
	}

	/// <summary>
	/// Parses a given time interval into a formatted, localized string.
	/// Example FormatTime( 400000 ) --> 4 days 15 hours 6 minutes 40 seconds
	/// </summary>
	/// <returns> Formatted string representation of the parsed time interval</returns>
	/// <param name="time">Time interval in seconds.</param>
	/// <param name="maxFields">Maximum number of numeric name pairs present in output string.</param>
	public static string FormatTime(float time, int maxFields = 4)
	{
		string strOutput = string.Empty;
		int timeInDays, timeInHours, timeInMinutes, roundedInSeconds;

        TimeIntervalToDHMS(time, out timeInDays, out timeInHours, out timeInMinutes, out roundedInSeconds);
		
		int fields = 0;
		if (timeInDays > 1 && fields < maxFields) {
			strOutput += timeInDays.ToString() + " " + FLoc.GetString("TimeDisplay.Days", false) + " ";
			fields++;
		}
		else if (timeInDays == 1 && fields < maxFields) {
			strOutput += timeInDays.ToString() + " " +FLoc.GetString("TimeDisplay.Day", false) + " ";
			fields++;
		}
		
		if (timeInHours > 1 && fields < maxFields) {
			strOutput += timeInHours.ToString() + " " +FLoc.GetString("TimeDisplay.Hours", false) + " ";
			fields++;
		}
		else if (timeInHours == 1 && fields < maxFields) {
			strOutput += timeInHours.ToString() + " " +FLoc.GetString("TimeDisplay.Hour", false) + " ";
			fields++;
		}
		
		if (timeInMinutes > 1 && fields < maxFields) {
			strOutput += timeInMinutes.ToString() + " " +FLoc.GetString("TimeDisplay.Minutes", false) + " ";
			fields++;
		}
		else if (timeInMinutes == 1 && fields < maxFields) {
			strOutput += timeInMinutes.ToString() + " " +FLoc.GetString("TimeDisplay.Minute", false) + " ";
			fields++;
		}
		
		if (roundedInSeconds > 1 && fields < maxFields) {
			strOutput += roundedInSeconds.ToString() + " " +FLoc.GetString("TimeDisplay.Seconds", false) + " ";
			fields++;
		}
		else if (roundedInSeconds == 1 && fields < maxFields) {
			strOutput += roundedInSeconds.ToString() + " " +FLoc.GetString("TimeDisplay.Second", false) + " ";
			fields++;
		}
		return strOutput;
	}

    //! Compute SHA 1 hash
    public static byte[] SHA1Hash(string str)
    {
        byte[] byteArray = StringEncodingUTF8.GetBytes(str);
        return SHA1Provider.ComputeHash(byteArray);
    }

    //! Compute the SHA 1 hash
    public static byte[] SHA1Hash(byte[] bytes)
    {
        return SHA1Provider.ComputeHash(bytes);
    }

    //! Compute the SHA 1 hash
    public static string SHA1HashToString(this string str)
    {
        return SHA1HashToString(StringEncodingUTF8.GetBytes(str));
    }

    //! Compute the SHA 1 hash
    public static string SHA1HashToString(byte[] bytes)
    {
        byte[] calcHash = SHA1Hash(bytes);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < calcHash.Length; i++)
        {
            sb.Append(Convert.ToString(calcHash[i], 16).PadLeft(2, '0'));
        }
        return sb.ToString().PadLeft(32, '0'); ;
    }

    //! Converts a IntPtr zero-terminated string into a locally managed .NET string
    public static string MarshalIntPtrToUTF8(IntPtr stringPtr)
    {
        if (stringPtr == IntPtr.Zero)
        {
            return null;
        }
        int offset = 0;
        while (Marshal.ReadByte(stringPtr, offset) > 0)
        {
            offset++;
        }
        byte[] stringBuffer = new byte[offset];
        Marshal.Copy(stringPtr, stringBuffer, 0, offset);
        return System.Text.Encoding.UTF8.GetString(stringBuffer);
    }

    /// <summary>
    /// Decodes the asset into a byte array of an image.
    /// </summary>
    /// <returns>Returns an array of color pixel data, with as much padding 
    /// as necesary and in power of two image sizes.  
    /// Preferably to be displayed in webplayer mode.</returns>
    /// <param name="assetName">Asset name.</param>
    public static byte[] PlatformDecodeAssetAsImage(string assetName, out int width, out int height, out int bpp, bool quietOnMissing = false)
    {
        UnityEngine.TextAsset asset = FAssetBundleManager.Get<UnityEngine.TextAsset>(assetName);
        if (asset == null)
        {
            width = 0;
            height = 0;
            bpp = 0;
            return null;
        }

        byte[] imageData = DecodeFromData(asset.bytes, out width, out height, out bpp);

        UnityEngine.Resources.UnloadAsset(asset);

        return imageData;
    }

    //! Decodes a png asset into its pixel data
    //! \return Pixel colors of the image, with its width and height
    public static UnityEngine.Color32[] DecodeAssetAsImage(string assetName, out int width, out int height, bool quietOnMissing = false)
    {
        UnityEngine.TextAsset asset = FAssetBundleManager.Get<UnityEngine.TextAsset>(assetName);
        if (asset == null)
        {
            width = 0;
            height = 0;
            return null;
        }

        UnityEngine.Texture2D colorTexture = new UnityEngine.Texture2D(4, 4, UnityEngine.TextureFormat.ARGB32, true);
        colorTexture.LoadImage(asset.bytes);

        UnityEngine.Resources.UnloadAsset(asset);

        width = colorTexture.width;
        height = colorTexture.height;

        UnityEngine.Color32[] colors = colorTexture.GetPixels32();
        UnityEngine.Object.DestroyImmediate(colorTexture);

        return colors;
    }

    //! Decodes png asset splitting the data of the alpha channel into a separate asset
    //! given the asset names of the color channel png and the alpha channel png
    //! \return Texture of the given sizes
    public static UnityEngine.Texture2D LoadSplitTexture(string colorAssetName, string alphaAssetName, bool quietOnMissing = false)
    {
        int colorWidth, colorHeight;

        UnityEngine.Color32[] colorResult = DecodeAssetAsImage(colorAssetName, out colorWidth, out colorHeight, quietOnMissing);
        if (colorResult == null)
        {
            return null;
        }

        int alphaWidth, alphaHeight;

        UnityEngine.Color32[] alphaResult = DecodeAssetAsImage(alphaAssetName, out alphaWidth, out alphaHeight, quietOnMissing);
        if (alphaResult == null)
        {
            return null;
        }

        // If the widths and heights don't match, this is bogus
        if (alphaWidth != colorWidth || alphaHeight != colorHeight)
        {
            return null;
        }

        for (int i = 0; i < colorResult.Length; i++)
        {
            // Because it's a grayscale PNG
            colorResult[i].a = alphaResult[i].g;
        }

        // Create a new texture.  Note: mip maps are not compatible with 
        // android.  They contain a strange scaling technique by default.
        UnityEngine.Texture2D texture = new UnityEngine.Texture2D(colorWidth, colorHeight, UnityEngine.TextureFormat.ARGB32, false);
        texture.SetPixels32(colorResult);
        texture.name = colorAssetName;
        texture.Apply(false, true);

        return texture;
    }

    //! Load a png asset as a texture
    //! \return Texture of the given sizes
    public static UnityEngine.Texture LoadAssetAsTexture(string assetName, bool quietOnMissing = false)
    {
        UnityEngine.TextAsset asset = FAssetBundleManager.Get<UnityEngine.TextAsset>(assetName);

        if (asset == null)
        {
            return null;
        }

        UnityEngine.Texture2D imgTexture = new UnityEngine.Texture2D(4, 4, UnityEngine.TextureFormat.ARGB32, true);
        imgTexture.LoadImage(asset.bytes);

        UnityEngine.Texture2D noMipMap = new UnityEngine.Texture2D(imgTexture.width, imgTexture.height, UnityEngine.TextureFormat.ARGB32, false);
        noMipMap.SetPixels32(imgTexture.GetPixels32());
        UnityEngine.Object.DestroyImmediate(imgTexture);

        // Must do this BEFORE apply or else it won't do it!
        noMipMap.name = assetName;
        noMipMap.Apply(false, true);

        UnityEngine.Resources.UnloadAsset(asset);

        return noMipMap;
    }

    public static void Execute(string command, string arguments)
    {
        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo.FileName = command;
        process.StartInfo.Arguments = arguments;

        process.StartInfo.RedirectStandardError = false;
        process.StartInfo.RedirectStandardOutput = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.UseShellExecute = true;
        process.Start();
        process.WaitForExit();
    }

    //! Concatenates two generic arrays
    public static T[] Concat<T>(this T[] x, T[] y)
    {
        int oldLen = x.Length;
        Array.Resize<T>(ref x, x.Length + y.Length);
        Array.Copy(y, 0, x, oldLen, y.Length);
        return x;
    }

    //! Extract a string succeeding a prefix string
    public static string TrimPrefix(this string sourceString, string prefix)
    {
        int prefixLen = prefix.Length;
        int prefixIdx = sourceString.IndexOf(prefix);
        int trimmedStringIdx = prefixIdx + prefixLen;

        if (prefixIdx >= 0 && trimmedStringIdx < sourceString.Length)
        {
            return sourceString.Substring(trimmedStringIdx);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns the registered linear interpolation function for the type T.
    /// Example:
    /// GetLerpFunc&lt;float&gt;() returns UnityEngine.Mathf.Lerp
    /// </summary>
    public static Func<T, T, float, T> GetLerpFunc<T>()
    {
        return (Func<T, T, float, T>)mLerpFuncDictionary[typeof(T)];
    }

    /// <summary>
    /// Source function for loading prefabs.  
    /// </summary>
    /// <returns>The prefab, which can then be instantiated.</returns>
    /// <param name="name">Name.</param>
    public static UnityEngine.GameObject LoadPrefab(string name)
    {
        return FAssetBundleManager.Get<UnityEngine.GameObject>(name);
    }

    //! First instantiates a prefab with the given assetName, then returns the cloned instance
    public static UnityEngine.GameObject ClonePrefab(string name)
    {
        UnityEngine.GameObject prefab = LoadPrefab(name);

        if (prefab == null)
        {
            return null;
        }

        return prefab.Clone();
    }

    /// <summary>
    /// Enables ability to parser hex formatted numbers into colors.
    /// Looks for an attribute named "Hex" in the node, otherwise reads
    /// the "R", "G", "B" and "A" attributes.
    /// Hex values are uint8.
    /// </summary>
    public static UnityEngine.Color ParseXMLColorNode(XmlElement root) {
		string hex = root.GetAttrib("Hex", string.Empty);
		if (hex.Valid()) 
		{
			return FromHex(new UnityEngine.Color(), hex);
		}
		else
		{
			float r = root.GetAttrib("R", 1.0f);
			float g = root.GetAttrib("G", 1.0f);
			float b = root.GetAttrib("B", 1.0f);
			float a = root.GetAttrib("A", 1.0f);
			
			return new UnityEngine.Color(r, g, b, a);
		}
	}

			/// <summary>
			/// Converts a hex string into a color
			/// </summary>
			/// <returns>The hex.</returns>
			/// <param name="hex">Hex.</param>
	public static UnityEngine.Color ColorFromHex(string hex) {
        return FromHex(new UnityEngine.Color(), hex);
    }

			/// <summary>
			/// Returns the color given by a hex string (RRGGBB or RRGGBBAA).  Alpha is 1 if not given.
			/// </summary>
			/// <returns>The hex.</returns>
			/// <param name="hex">Hex.</param>
	public static UnityEngine.Color FromHex(this UnityEngine.Color color, string hex) {
		if (hex == null || (hex.Length != 6 && hex.Length != 8)) {
			return UnityEngine.Color.black;
		}
		
		float red = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		float green = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		float blue = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

		if (hex.Length == 6) {
			return new UnityEngine.Color(red/255f, green/255f, blue/255f, 1f);
		}

		float alpha = int.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);

		return new UnityEngine.Color(red/255f, green/255f, blue/255f, alpha/255f);
	}

    //! An extension that sets a color from a 32 bit unsigned int in the form AARRGGBB
    public static UnityEngine.Color FromDWORD(this UnityEngine.Color color, uint dwordColor)
    {
        float a = cRecip255 * ((dwordColor & 0xff000000) >> 24);
        float r = cRecip255 * ((dwordColor & 0x00ff0000) >> 16);
        float g = cRecip255 * ((dwordColor & 0x0000ff00) >> 8);
        float b = cRecip255 * (dwordColor & 0x000000ff);
        return new UnityEngine.Color(r, g, b, a);
    }

    //! An extension that sets a color from a 32 bit unsigned int in the form XXRRGGBB where
    //! the XX is unused.  Only RGB, with alpha forced to be 1
    public static UnityEngine.Color FromDWORDNA(this UnityEngine.Color color, uint dwordColor)
    {
        float r = cRecip255 * ((dwordColor & 0x00ff0000) >> 16);
        float g = cRecip255 * ((dwordColor & 0x0000ff00) >> 8);
        float b = cRecip255 * (dwordColor & 0x000000ff);
        return new UnityEngine.Color(r, g, b, 1.0f);
    }

	//! Returns the bone with the specified name, or null
    public static UnityEngine.Transform FindBoneRecursive(string name, UnityEngine.Transform root)
    {
        if (root.name == name)
        {
            return root;
        }
        for (int i = 0; i < root.childCount; i++)
        {
            UnityEngine.Transform t = FindBoneRecursive(name, root.GetChild(i));
            if (t != null)
            {
                return t;
            }
        }
        return null;
    }

    //! Returns the bone with the specified name, or null
    public static UnityEngine.Transform FindBone(string name, UnityEngine.Transform[] skeleton)
    {
        for (int i = 0; i < skeleton.Length; i++)
        {
            UnityEngine.Transform t = FindBoneRecursive(name, skeleton[i]);
            if (t != null)
            {
                return t;
            }
        }
        return null;
    }

    //! Recursive method to find the list of bones that has a certain name
    //! signaling that it'll be used for emitting the damage effect.
    public static void FindDamageBonesRecursive(UnityEngine.Transform root, ref List<UnityEngine.Transform> bones)
    {
        if (string.Compare(root.name, 0, "Bone_Dmg", 0, 8) == 0)
        {
            bones.Add(root);
        }
        for (int i = 0; i < root.childCount; i++)
        {
            FindDamageBonesRecursive(root.GetChild(i), ref bones);
        }
    }

    //! Create an xml document with the given root node name and return it
    //! If rootAttributePairs are specified add them as attributes
    public static XmlElement CreateXmlDoc(string rootName, params object[] rootAttributePairs)
    {
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement root = xmlDoc.CreateElement(rootName);

        root.AddAttributes(rootAttributePairs);
        xmlDoc.AppendChild(root);

        return root;
    }

    /// <summary>
    /// Extends the MethodInfo.Invoke to help gracefully fail invalid method argument passing.
    /// </summary>
    /// <returns>The invoke.</returns>
    /// <param name="methodInfo">Method info.</param>
    /// <param name="target">Target.</param>
    /// <param name="parameters">Parameters.</param>
    public static object SafeInvoke(this System.Reflection.MethodInfo methodInfo, object target, object[] parameters) {
        try {
            return methodInfo.Invoke(target, parameters);
        }
        catch (System.Reflection.TargetParameterCountException) {
            // Ignore
        }
        catch (System.ArgumentException) {
            // Ignore
        }
        catch (System.Reflection.TargetException) {
            // Ignore
        }
        return null;
    }
    
    /// <summary>
    /// Safer than Dictionary.TryGetValue, returns the default value for V if the dictionary is null,
    /// the key is not found, or the parameter signature doesn't work.
    /// </summary>
    /// <returns>The get.</returns>
    /// <param name="dictionary">Dictionary.</param>
    /// <param name="key">Key.</param>
    public static V Get<K, V>(this Dictionary<K, V> dictionary, K key) {
        if (dictionary == null || key == null) {
            return default(V);
        }

        V val;
        if (dictionary.TryGetValue(key, out val)) {
            return val;
        }

        return default(V);
    }

    /// <summary>
    /// Loads a text asset and returns it as a string.
    /// </summary>
    /// <returns>The text asset file contents.</returns>
    /// <param name="filename">Filename of the asset to read.</param>
    public static string LoadTextAsset(string filename) {
        byte[] hash;
        return LoadTextAsset(filename, out hash, false);
    }
    
    /// <summary>
    /// Loads the content of a text asset as well as its sha1 hash.
    /// </summary>
    /// <returns>The text asset file contents.</returns>
    /// <param name="filename">Filename of the asset to read.</param>
    /// <param name="hash">Out hash value of the file contents.</param>
    public static string LoadTextAsset(string filename, out byte[] hash) {
        return LoadTextAsset(filename, out hash, true);
    }
    
    /// <summary>
    /// Loads a text asset as a string, with an option to return the file's 
    /// hash value as an out parameter.
    /// </summary>
    /// <returns>The text asset file contents.</returns>
    /// <param name="filename">Filename of the asset to read.</param>
    /// <param name="hash">Out value for the hash of the file.</param>
    /// <param name="computeHash">If set to <c>true</c> then hash is set to hash of file contents.</param>
    public static string LoadTextAsset(string filename, out byte[] hash, bool computeHash) {
        hash = null;
        try {
            string contents;
            // load the asset through the asset bundle manager
            UnityEngine.TextAsset asset = FAssetBundleManager.Get<UnityEngine.TextAsset>(filename);
            
            if (asset == null) {
                return null;
            }
            contents = asset.text;

            UnityEngine.Resources.UnloadAsset(asset);

            if (computeHash) {
                hash = SHA1Hash(contents);
            }
            return contents;
        }
        catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Loads a text asset as XML, returning the root element.
    /// </summary>
    /// <returns>The xml asset.</returns>
    /// <param name="filename">Filename.</param>
    public static XmlElement LoadXmlAsset(string filename) {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try {
            // load the asset through the asset bundle manager
            UnityEngine.TextAsset asset = FAssetBundleManager.Get<UnityEngine.TextAsset>(filename);
            
            if (asset == null) {
                return null;
            }
            doc.LoadXml(asset.text);
            XmlElement root = doc.DocumentElement;
            
            if (root == null) {
                return null;
            }
            UnityEngine.Resources.UnloadAsset(asset);
        }
        catch (Exception) {
            return null;
        }
        return doc.DocumentElement;
    }

    /// <summary>
    /// Loads a text asset as XmlDocument.  Useful if trying to maintain
    /// whitespace, as in the case of loading ParticleQualityConfig.xml
    /// </summary>
    /// <returns>The XML asset document.</returns>
    /// <param name="filename">Asset name of file to load.</param>
    /// <param name="preserveWhitespace">If set to <c>true</c> then the xml document preserves whitespaces.</param>
    public static XmlDocument LoadXmlAssetDoc(string filename, bool preserveWhitespace = false) {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.PreserveWhitespace = preserveWhitespace;
        try {
            // load the asset through the asset bundle manager
            UnityEngine.TextAsset asset = FAssetBundleManager.Get<UnityEngine.TextAsset>(filename);
            
            if (asset == null) {
                return null;
            }
            doc.LoadXml(asset.text);
            XmlElement root = doc.DocumentElement;
            
            if (root == null) {
                return null;
            }
            UnityEngine.Resources.UnloadAsset(asset);
        }
        catch (Exception) {
            return null;
        }
        return doc;
    }

    /// <summary>
    /// Helper function to handle decoding background images from a data asset
    /// </summary>
    /// <returns>The image data.</returns>
    /// <param name="data">Data.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <param name="bpp">Bits per pixel.</param>
    public static byte[] DecodeFromData(byte[] data, out int width, out int height, out int bpp)
    {
        width = 0;
        height = 0;
        bpp = 0;
        return null;
    }

    /// <summary>
    /// A really wrong way to use Float.TryParse  (removes currency symbols)
    /// </summary>
    /// <param name="str">the string (with or without currency symbols)</param>
    /// <returns>first valid float in the string, 0 if none</returns>
    public static float HackyGetFloatFromCurrency(string str)
    {
        float amount = 0.0f;

        if (!float.TryParse(str, System.Globalization.NumberStyles.Currency, FLoc.SystemCulture, out amount))
        {
            return 0.0f;
        }

        return amount;
    }

    /// <summary>
    /// Wrapper for moving a file that can fail gracefully
    /// </summary>
    /// <param name="source"></param>
    /// <param name="dest"></param>
    /// <returns></returns>
    public static bool MoveFileWithOverwrite(string source, string dest)
    {
		if (!File.Exists(source))
		{
			return false;
		}

        try {
            File.Delete(dest);
            File.Move(source, dest);
        } catch (Exception) {
            return false; // no cigar
        }

		return true;
    }

    public static long GetFileSize(string filePath) {
        try {
            FileInfo fileInfo = new FileInfo(filePath);
            return fileInfo.Length;
        } catch (Exception) {
            // If get file size fails
        }

        return -1;
    }

    public static bool Equal(UnityEngine.Color32 color1, UnityEngine.Color32 color2) {
        if (color1.r != color2.r) {
            return false;
        }

        if (color1.g != color2.g)
        {
            return false;
        }

        if (color1.b != color2.b)
        {
            return false;
        }

        if (color1.a != color2.a)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the distance from a 3D point to a line segment.
    /// </summary>
    /// <returns>The distance from the point to the closest point on the line segment</returns>
    /// <param name="point">Point.</param>
    /// <param name="lineSegmentPoint1">Line segment point1.</param>
    /// <param name="lineSegmentPoint2">Line segment point2.</param>
    /// <param name="closestPoint">Out value for the closest point on the line segment</param>
	/// <seealso cref="DistanceToLineSegmentSquared(Vector3, Vector3, Vector3, out Vector3)"/>
    public static float DistanceToLineSegment(UnityEngine.Vector3 point, UnityEngine.Vector3 lineSegmentPoint1, UnityEngine.Vector3 lineSegmentPoint2, out UnityEngine.Vector3 closestPoint) {
        return UnityEngine.Mathf.Sqrt(DistanceToLineSegmentSquared(point, lineSegmentPoint1, lineSegmentPoint2, out closestPoint));
    }

    /// <summary>
    /// Returns the distance from a 3D point to a line segment.
    /// 
    /// Algorithm from http://www.gamedev.net/topic/444738-distance-to-a-line-segment/
    /// 
    /// This version is faster because it doesn't compute the Sqrt of the value when it doesn't need to, 
    /// as with simple distance comparison tests.
    /// </summary>
    /// <returns>The distance from the point to the closest point on the line segment</returns>
    /// <param name="point">Point.</param>
    /// <param name="lineSegmentPoint1">Line segment point1.</param>
    /// <param name="lineSegmentPoint2">Line segment point2.</param>
    /// <param name="closestPoint">Out value for the closest point on the line segment</param>
    public static float DistanceToLineSegmentSquared(UnityEngine.Vector3 point, UnityEngine.Vector3 lineSegmentPoint1, UnityEngine.Vector3 lineSegmentPoint2, out UnityEngine.Vector3 closestPoint) {
        // If our line segment is very small, assume it's a point
        float dist = (lineSegmentPoint2 - lineSegmentPoint1).sqrMagnitude;
        if (dist < Epsilon) {
            closestPoint = lineSegmentPoint1;
            return (point - closestPoint).sqrMagnitude;
        }
        
        // We use t as a parameter of the equation line = P1 + t(P2 - P1), where t is between 0..1
        UnityEngine.Vector3 delta = lineSegmentPoint2 - lineSegmentPoint1;
        float t = UnityEngine.Vector3.Dot(point - lineSegmentPoint1, delta) / dist;
        
        // If the calculated t is less than are at the first point, return the first point.
        // If t is greater than or equal to 1, return the second point.
        // If in between, interpolate the distance.
        if (t <= 0) {
            closestPoint = lineSegmentPoint1;
        }
        else if (t >= 1f) { 
            closestPoint = lineSegmentPoint2;
        }
        else {
            closestPoint = lineSegmentPoint1 + (delta * t);
        }
        
        return (point - closestPoint).sqrMagnitude;
    }

    /// <summary>
    /// Distances the point to a rectangle.
    /// </summary>
    /// <returns>The point to rectangle.</returns>
    /// <param name="point">Point.</param>
    /// <param name="rect">Rect.</param>
    public static float DistancePointToRectangle(UnityEngine.Vector3 point, FRect rect, out UnityEngine.Vector3 closestPoint) {
        UnityEngine.Vector3 outClosest;
        float minDist = DistanceToLineSegment(point, rect.MinXMinZ, rect.MinXMaxZ, out closestPoint);
        
        float dist = DistanceToLineSegment(point, rect.MinXMaxZ, rect.MaxXMaxZ, out outClosest);
        if (dist < minDist) {
            minDist = dist;
            closestPoint = outClosest;
        }
        
        dist = DistanceToLineSegment(point, rect.MaxXMaxZ, rect.MaxXMinZ, out outClosest);
        if (dist < minDist) {
            minDist = dist;
            closestPoint = outClosest;
        }
        
        dist = DistanceToLineSegment(point, rect.MaxXMinZ, rect.MinXMinZ, out outClosest);
        if (dist < minDist) {
            minDist = dist;
            closestPoint = outClosest;
        }

        if (minDist < 0) {
            return 0;
        }
		
		return minDist;
    }

    /// <summary>
    /// Distances the circle to a rectangle.
    /// </summary>
    /// <returns>The circle to rectangle.</returns>
    /// <param name="point">Point.</param>
    /// <param name="radius">Radius.</param>
    /// <param name="rect">Rect.</param>
    public static float DistanceCircleToRectangle(UnityEngine.Vector3 point, float radius, FRect rect, out UnityEngine.Vector3 closestPoint) {
        float dist = DistancePointToRectangle(point, rect, out closestPoint);
        
        // Rectangle distance models the distance from a rectangle to the center point of a circle
        dist -= radius;
        
        if (dist < 0) {
            return 0;
        }
		
		return dist;
    }

    /// <summary>
    /// Computes a velocity, initial start and flight time of a ballistic trajectory...
    /// Based on the equations found here: http://en.wikipedia.org/wiki/Trajectory_of_a_projectile
    /// and converted for VS.  Please note that we're using the converted version, but the gravity
    /// constant is further used to reroute the fire particles toward their destination.
    /// </summary>
    /// <returns>The projectile time velocity and gravity.</returns>
    /// <param name="startPt">Start point.</param>
    /// <param name="endPt">End point.</param>
    /// <param name="maxHeight">Max height.</param>
    /// <param name="xzSpeed">Xz speed.</param>
    /// <param name="flightTime">Flight time.</param>
    /// <param name="initialVel">Initial vel.</param>
    /// <param name="gravity">Gravity.</param>
    public static void ComputeProjectileTimeVelocityAndGravity(UnityEngine.Vector3 startPt, UnityEngine.Vector3 endPt, float maxHeight, float xzSpeed, out float flightTime, out UnityEngine.Vector3 initialVel, out float gravity) {
        // Delta gives us the flight time in XZ direction
        initialVel = endPt - startPt;
        initialVel.y = 0;
        flightTime = initialVel.magnitude / xzSpeed;
        
        // And the initial velocity of our projectile.
        initialVel.Normalize();
        initialVel.x *= xzSpeed;
        initialVel.z *= xzSpeed;

        maxHeight = UnityEngine.Mathf.Max(startPt.y + maxHeight, endPt.y);
        
        initialVel.y = (2 * (UnityEngine.Mathf.Sqrt((maxHeight - endPt.y) * (maxHeight - startPt.y)) + maxHeight - startPt.y)) / flightTime;

        // We compute gravity based on hypothetical height above the start point.
        // If this is the same as start height, we use kinematics to produce a gravity equation based on time of flight.
        if (maxHeight > startPt.y) {
            gravity = 0.5f * (initialVel.y * initialVel.y) / (maxHeight - startPt.y);
        }
        else {
            gravity = 2 * (startPt.y - endPt.y) / (flightTime * flightTime);
        }
    }

    /// <summary>
    /// Determines whether a float is equal to another within a given tolerance (epsilon).
    /// </summary>
    /// <returns><c>true</c> if the specified p1 is epsilon equal with the specified p2 epsilon; otherwise, <c>false</c>.</returns>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    /// <param name="epsilon">Epsilon.</param>
    public static bool EpsilonEqual(float p1, float p2, float epsilon) {
        if (UnityEngine.Mathf.Abs(p1-p2) < epsilon) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Determines whether a float is equal to another within the static Epsilon.
    /// </summary>
    /// <returns><c>true</c> if the specified p1 is epsilon equal with the specified p2 epsilon; otherwise, <c>false</c>.</returns>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    public static bool EpsilonEqual(float p1, float p2) {
        return EpsilonEqual(p1, p2, Epsilon);
    }
    
    /// <summary>
    /// Determines whether two points are equal in 3D within the static Epsilon
    /// </summary>
    /// <returns><c>true</c> if the specified p1 is epsilon equal with the specified p2 p2; otherwise, <c>false</c>.</returns>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    public static bool EpsilonEqual(UnityEngine.Vector3 p1, UnityEngine.Vector3 p2) {
        UnityEngine.Vector3 delta = p2-p1;
        return UnityEngine.Mathf.Abs(delta.x) < Epsilon && UnityEngine.Mathf.Abs(delta.y) < Epsilon && UnityEngine.Mathf.Abs(delta.z) < Epsilon;
    }

    /// <summary>
    /// Determines the intersection of a ray and a triangle made of 3 points.
    /// </summary>
    /// <returns><c>true</c> if ray intersects, distance out value is float.MaxValue on failure, actual distance on success</returns>
    /// <param name="ray">Ray.</param>
    /// <param name="a">Point A</param>
    /// <param name="b">Point B</param>
    /// <param name="c">Point C</param>
    /// <param name="intersectDist">Intersect dist.</param>
    public static bool IntersectRayTriangle(UnityEngine.Ray ray, UnityEngine.Vector3 a, UnityEngine.Vector3 b, UnityEngine.Vector3 c, out float intersectDist) {
        intersectDist = float.MaxValue;
        
        // Edges
        UnityEngine.Vector3 e1 = b-a;
        UnityEngine.Vector3 e2 = c-a;
        
        // Normal
        UnityEngine.Vector3 n = UnityEngine.Vector3.Cross(e1, e2);
        n.Normalize();
        
        float ndotd = UnityEngine.Vector3.Dot(n, ray.direction);
        
        // If our normal faces away from the ray, the faces are opposite each other, and the ray
        // won't hit.
        if (ndotd > 0) {
            return false;
        }
        
        // If the ray is parallel to the surface, it will never hit
        // DOT product is equal to 0 when parallel, so we use EpsilonEqual.
        if (UnityEngine.Mathf.Abs(ndotd) < Epsilon) {
            return false;
        }
        
        // Compute the Plane Intersection D
        float pd = -UnityEngine.Vector3.Dot(a, n);
        
        // Numerator is the distance between the face with normal through origin and the triangle
        float num = - (pd + UnityEngine.Vector3.Dot(n, ray.origin));
        
        // Distance to the intersect point
        float camDist = num / ndotd;
        
        if (camDist <= 0) {
            // Hit is behind the ray
            return false;
        }
        
        // Determine point of intersect
        UnityEngine.Vector3 worldPos = ray.origin + (ray.direction * camDist);
        
        // Compute dot products and reduce
        float e1dote1 = e1.sqrMagnitude;
        float e2dote2 = e2.sqrMagnitude;
        float e1dote2 = UnityEngine.Vector3.Dot(e1, e2);
        UnityEngine.Vector3 p = worldPos-a;
        float pdote1 = UnityEngine.Vector3.Dot(p, e1);
        float pdote2 = UnityEngine.Vector3.Dot(p, e2);
        float denominator = e1dote2*e1dote2 - e1dote1*e2dote2;
        
        float u = (e1dote2*pdote2 - e2dote2*pdote1) / denominator;
        
        if (u < 0 || u > 1) {
            return false;
        }
        
        float v = (e1dote2*pdote1 - e1dote1*pdote2) / denominator;
        
        if (v < 0 || u+v > 1) {
            return false;
        }
        
        intersectDist = camDist;
        return true;
    }

    public static bool IntersectMeshRecursive(UnityEngine.GameObject gameObject, UnityEngine.Ray ray, out float intersectDist) {
        UnityEngine.MeshFilter[] meshFilters = gameObject.GetComponentsInChildren<UnityEngine.MeshFilter>();
        foreach (UnityEngine.MeshFilter mf in meshFilters) {
            if (mf == null) {
                continue;
            }
            
            if (mf.mesh == null) {
                continue;
            }
            
            // Get triangle data in world space
            int[] tris = mf.mesh.triangles;
            UnityEngine.Vector3[] verts = mf.mesh.vertices;
            int triCount = tris.Length/3;
            for (int i = 0; i < triCount; i++) {
                int idx1 = tris[i*3];
                int idx2 = tris[i*3 + 1];
                int idx3 = tris[i*3 + 2];
                
                UnityEngine.Vector3 vert1 = verts[idx1];
                UnityEngine.Vector3 vert2 = verts[idx2];
                UnityEngine.Vector3 vert3 = verts[idx3];
                
                // Convert vertices to world coordinates
                vert1 = mf.transform.TransformPoint(vert1);
                vert2 = mf.transform.TransformPoint(vert2);
                vert3 = mf.transform.TransformPoint(vert3);
                
                // Does our ray intersect this face?
                if (IntersectRayTriangle(ray, vert1, vert2, vert3, out intersectDist)) { 
                    return true;
                }
            }
        }
        
        intersectDist = float.MaxValue;
        return false;
    }
    
    /// <summary>
    /// Safe ToString() method to paper over null refs
    /// </summary>
    /// <returns></returns>
    public static string SafeToString(this object obj) {
        return (obj == null) ? string.Empty : obj.ToString();
    }

    /// <summary>
    /// Returns the distance from the camera to Y=0, as measured in X and Z only, for
    /// things like dynamic lighting calculations.
    /// </summary>
    /// <returns>The camera distance.</returns>
    /// <param name="camera">Camera.</param>
    public static float GetCameraDistanceForHeightXZ(UnityEngine.Camera camera, float height) {
        float pitch = camera.transform.rotation.eulerAngles.x;
        float sinPitch = UnityEngine.Mathf.Sin(pitch * UnityEngine.Mathf.Deg2Rad);
        
        // If sine is near zero, x rotation in camera is mistaken
        if (sinPitch < Epsilon) {
            return 0;
        }
        
        return height/sinPitch;
    }

    /// <summary>
    /// Returns the distance from the camera to Y=0, as measured in X and Z only, for
    /// things like dynamic lighting calculations.
    /// </summary>
    /// <returns>The distance from the camera to world y=0</returns>
    /// <param name="camera">Camera.</param>
    public static float GetCameraDistanceXZ(UnityEngine.Camera camera) {
        return GetCameraDistanceForHeightXZ(camera, camera.transform.position.y);
    }

    /// <summary>
    /// Returns the distance along the camera's axis to reach the height at Y=0.
    /// 
    /// Divides the y value of the distance vector and inverts for convenience,
    /// which returns the height from the xz plane.
    /// </summary>
    /// <returns>The camera height for distance xz.</returns>
    /// <param name="camera">The camera the calculation takes into account.</param>
    /// <param name="distance">The distance to measure height at.</param>
    public static float GetCameraHeightForDistanceXZ(UnityEngine.Camera camera, float distance) {
        return distance * -camera.transform.forward.y;
    }

    /// <summary>
    /// Returns the height from the xz plane given the pitch in degrees.
    /// </summary>
    /// <returns>The camera height for distance xz.</returns>
    /// <param name="pitchDegrees">Pitch degrees.</param>
    /// <param name="distance">Distance.</param>
    public static float GetCameraHeightForDistanceXZ(float pitchDegrees, float distance) {
        // Result is sine of the degrees equals 
        float sinPitch = UnityEngine.Mathf.Sin(pitchDegrees * UnityEngine.Mathf.Deg2Rad);
        return distance * sinPitch;
    }

    public static string GetLocalIPAddress() {
        try {
            var host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (var ip in host.AddressList) {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                    return ip.ToString();
                }
            }
        } catch (Exception) {
        }

        return string.Empty;
    }
}
