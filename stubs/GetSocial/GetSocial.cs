// Stand-in for the GetSocial SDK's entry point: social windows that are never shown here.
namespace GetSocialSDK
{
	public class GetSocial
	{
		public static readonly GetSocial Instance = new GetSocial ();

		/// <summary>The UI configuration the game last loaded into the SDK.</summary>
		public string UiConfiguration { get; private set; }

		/// <summary>No window of the SDK is ever open here.</summary>
		public void Close ()
		{
		}

		public void SetUiConfiguration (string configuration)
		{
			UiConfiguration = configuration;
		}
	}
}
