// Stand-in for UnityEngine.AndroidJavaClass: there is no Java side here, so a static call gives the type's empty value.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		public AndroidJavaClass (string className)
		{
		}

		public ReturnType CallStatic<ReturnType> (string methodName, params object[] args)
		{
			return default (ReturnType);
		}
	}
}
