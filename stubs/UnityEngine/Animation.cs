// Stand-in for UnityEngine.Animation (legacy clips): the clips come with the art, which is not here, so it has none to play.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public float speed { get; set; } = 1f;

		/// <summary>Starts the clip; false when there is no clip of that name, as here there never is.</summary>
		public bool Play (string name)
		{
			return false;
		}
	}
}
