using UnityEngine;

/// <summary>
/// One walk frame: a sprite for each facing, 0 up, 1 right, 2 down, 3 left.
/// </summary>
[System.Serializable]
public class Faces {
	public Sprite[] faces;
}
