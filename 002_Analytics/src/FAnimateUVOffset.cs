using UnityEngine;

/// <summary>
/// Animated texture coordinates, for things like moving belts
/// </summary>
public class FAnimateUVOffset : MonoBehaviour {
		
	/// <summary>
	/// which material to apply to
	/// </summary>
	public int MaterialIndex = 0;
	
	/// <summary>
	/// speed at which to animate each texture
	/// </summary>
	public Vector2 UVAnimationRate = new Vector2( 0.0f, 1.0f );
	
	/// <summary>
	/// name of textures to animate
	/// </summary>
	public string[] Textures = new string[] { "_MainTex", "_BumpMap" };
	
	/// <summary>
	/// if true, animate
	/// </summary>
	public bool Animate = true;
	
	/// <summary>
	/// current uv offset
	/// </summary>
	protected Vector2 mUVOffset = Vector2.zero;
	
	/// <summary>
	/// rate of speed at which to animate
	/// </summary>
	public float AnimSpeed = 1.0f;

	/// <summary>
	/// Update uv offset for all textures
	/// </summary>
	void LateUpdate() {
		if(!Animate) {
			return;
		}
		
		// For example, a rate of (0,1) with AnimSpeed 1 at 60 fps moves the offset by about 0.0167
		// per frame.
		mUVOffset += AnimSpeed * UVAnimationRate * Time.deltaTime;
		// Wrapping by 10 keeps float precision from decaying over long play; a whole-number shift
		// leaves tiling textures looking the same.
		if(mUVOffset.x > 10.0f) {
			mUVOffset.x -= 10.0f;
		}
		if(mUVOffset.y > 10.0f) {
			mUVOffset.y -= 10.0f;
		}
		if(mUVOffset.x < -10.0f) {
			mUVOffset.x += 10.0f;
		}
		if(mUVOffset.y < -10.0f) {
			mUVOffset.y += 10.0f;
		}
	
		// The offset keeps advancing while the renderer is hidden, so the motion does not jump
		// when it is shown again.
		if(!GetComponent<Renderer>().enabled) {
			return;
		}
		
		// bounds on material list
		if(MaterialIndex < 0 || MaterialIndex >= GetComponent<Renderer>().materials.Length) {
			return;
		}
		
		if(Textures == null) {
			return;
		}
		
		for(int i = 0; i < Textures.Length; ++i) {
			// Accessing the materials property gives per-renderer material instances, so other
			// objects sharing the material are not scrolled.
			GetComponent<Renderer>().materials[MaterialIndex].SetTextureOffset(Textures[i], mUVOffset);
		}
	}
}
