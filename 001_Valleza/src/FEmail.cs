using System;

#if UNITY_ANDROID
using UnityEngine;
#endif

/// <summary>
/// Class for handling email functions
/// </summary>
public class FEmail
{	
	#region Methods
	/// <summary>
	/// Opens an email client and sets the recipient, subject and message and optionally attaches an image
	/// </summary>
	public static bool SendWithImageAndFiles(string recipient, string bccRecipient, string title, string body, string imageFilename, float jpgCompressionQuality, string[] additionalFiles, 
																string sendMethod = null, string cancelMethod = null)
	{
#if UNITY_ANDROID			
		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		IntPtr methodID = AndroidJNIHelper.GetMethodID(activity.GetRawClass(), "EmailSendWithImageAndFiles", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;F[Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Ljava/lang/Boolean;");
		IntPtr filesArray = AndroidJNIHelper.ConvertToJNIArray(additionalFiles);
	    jvalue[] jArgs = new jvalue[9];
	    jArgs[0].l = AndroidJNI.NewStringUTF(recipient);
	    jArgs[1].l = AndroidJNI.NewStringUTF(bccRecipient);
	    jArgs[2].l = AndroidJNI.NewStringUTF(title);
	    jArgs[3].l = AndroidJNI.NewStringUTF(body);
	    jArgs[4].l = AndroidJNI.NewStringUTF(imageFilename);
		jArgs[5].f = jpgCompressionQuality;
		jArgs[6].l = filesArray;
		jArgs[7].l = AndroidJNI.NewStringUTF(sendMethod);
		jArgs[8].l = AndroidJNI.NewStringUTF(cancelMethod);
	
	    IntPtr result = AndroidJNI.CallObjectMethod(activity.GetRawObject(), methodID, jArgs);
	    if (result == IntPtr.Zero)
	        return false;
	    IntPtr valueID = AndroidJNI.GetMethodID(AndroidJNI.GetObjectClass(result), "booleanValue", "()Z");
	    return AndroidJNI.CallBooleanMethod(result, valueID, new jvalue[0]);
#else
		return false;
#endif
	}
	#endregion // Methods
}
